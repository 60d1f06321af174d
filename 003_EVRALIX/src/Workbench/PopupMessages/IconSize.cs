using EVRALIX.Enums;

namespace EVRALIX.Workbench.PopupMessages
{
    /// <summary>
    /// Supported icon size.
    /// </summary>
    public enum IconSize
    {
        /// <summary>
        /// 16 X 16 icon image.
        /// </summary>
        [DisplayValue("Very Small")]
        [StringValue("Size16X16")]
        Size16X16 = 16,

        /// <summary>
        /// 20 X 20 icon image.
        /// </summary>
        [DisplayValue("Small")]
        [StringValue("Size20X20")]
        Size20X20 = 20,

        /// <summary>
        /// 24 X 24 icon image.
        /// </summary>
        [DisplayValue("Medium Small")]
        [StringValue("Size24X24")]
        Size24X24 = 24,

        /// <summary>
        /// 32 X 32 icon image.
        /// </summary>
        [DisplayValue("Medium")]
        [StringValue("Size32X32")]
        Size32X32 = 32,

        /// <summary>
        /// 48 X 48 icon image.
        /// </summary>
        [DisplayValue("Medium Large")]
        [StringValue("Size48X48")]
        Size48X48 = 48,

        /// <summary>
        /// 64 X 64 icon image.
        /// </summary>
        [DisplayValue("Large")]
        [StringValue("Size64X64")]
        Size64X64 = 64,

        /// <summary>
        /// 92 X 92 icon image.
        /// </summary>
        [DisplayValue("Very Large")]
        [StringValue("Size92X92")]
        Size92X92 = 92,

        /// <summary>
        /// Icon image defined size.
        /// </summary>
        [DisplayValue("Image Size")]
        [StringValue("ImageSize")]
        ImageSize = 1
    }
}
