using EVRALIX.Enums;

namespace EVRALIX.Workbench.PopupMessages
{
    /// <summary>
    /// Message display style
    /// </summary>
    public enum MessageDisplayStyle
    {
        /// <summary>
        /// Display caption and test.
        /// </summary>
        [DisplayValue("Display both caption and text.")]
        [StringValue("CaptionAndText")]
        CaptionAndText,
        /// <summary>
        /// Display caption only
        /// </summary>
        [DisplayValue("Display caption only.")]
        [StringValue("CaptionOnly")]
        CaptionOnly,
        /// <summary>
        /// Display text only.
        /// </summary>
        [DisplayValue("Display text only.")]
        [StringValue("TextOnly")]
        TextOnly,
    }
}
