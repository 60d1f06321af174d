using EVRALIX.Enums;

namespace EVRALIX.Project.Banners
{
    /// <summary>
    /// Enum identifying how to display banners in diagnostic control.
    /// </summary>
    public enum DiagnosticBannerDisplay
    {
        /// <summary>
        /// The top banner is always shown in the diagnostic window and the bottom banner in the test window.
        /// </summary>
        [StringValue("AlwaysDisplay")]
        [DisplayValue("Always display banner in diagnostics.")]
        AlwaysDisplay,

        /// <summary>
        /// The top banner is shown in the diagnostic window and the bottom banner in the test results window, except if
        /// overriden by a user specified banner via a menu setting.
        /// </summary>
        [StringValue("DisplayExceptWhenOverriden")]
        [DisplayValue("Display banner in diagnostic when not overriden.")]
        DisplayExceptWhenOverriden,

        /// <summary>
        /// Neither the top banner in the diagnostic window nor the bottom banner in the test results window are
        /// displayed.
        /// </summary>
        [StringValue("NeverDisplay")]
        [DisplayValue("Never display banner in diagnostics.")]
        NeverDisplay
    }
}
