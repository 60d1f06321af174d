using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Appearance
{
    /// <summary>
    /// The vertical alignment of the text within the box.
    /// </summary>
    public enum VAlignment : byte
    {
        /// <summary>
        /// The text is along the top edge of the box.
        /// </summary>
        [StringValue("Top")]
        Top = 0,

        /// <summary>
        /// The text is centered between the top and bottom of the box.
        /// </summary>
        [StringValue("Middle")]
        Middle = 1,

        /// <summary>
        /// The text is along the bottom edge of the box.
        /// </summary>
        [StringValue("Bottom")]
        Bottom = 2,
    }
}
