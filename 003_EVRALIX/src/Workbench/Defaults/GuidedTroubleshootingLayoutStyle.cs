using EVRALIX.Enums;

namespace EVRALIX.Workbench.Defaults
{
    /// <summary>
    /// Guided troubleshooting layout style.
    /// </summary>
    public enum GuidedTroubleshootingLayoutStyle
    {
        /// <summary>
        /// Classic workbench.
        /// </summary>
        [DisplayValue("Classic Workbench")]
        [StringValue("ClassicWorkbench")]
        ClassicWorkbench,

        /// <summary>
        /// Simple vertical.
        /// </summary>
        [DisplayValue("Simple Vertical")]
        [StringValue("SimpleVertical")]
        SimpleVertical,
    }
}
