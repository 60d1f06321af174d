using EVRALIX.Enums;

namespace EVRALIX.Workbench.ErrorChecker
{
    /// <summary>
    /// Error classification
    /// </summary>
    public enum ErrorClassification
    {
        /// <summary>
        /// High priority clean up.
        /// </summary>
        [Description("Issue")]
        Issue,
        /// <summary>
        /// Medium priority clean.
        /// </summary>
        [Description("Warning")]
        Warning,
        /// <summary>
        /// Low priority clean up.
        /// </summary>
        [Description("Error")]
        Error,
    }
}
