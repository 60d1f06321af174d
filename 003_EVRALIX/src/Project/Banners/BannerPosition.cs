using EVRALIX.Enums;

namespace EVRALIX.Project.Banners
{
    /// <summary>
    /// Enum for banner placement - top or bottom.
    /// </summary>
    public enum BannerPosition : byte { [StringValue("Top")] Top, [StringValue("Bottom")] Bottom };
}
