using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Test results support enumerations without a minimum or maximum enumeration.
    /// </summary>
    public enum Result : byte
    {
        /// <summary>
        /// Pass is 0, so a default or unset Result reads as Pass, not Unknown. Keep the numbers
        /// stable, because they are byte values.
        /// </summary>
        [StringValue("Pass")]
        [DisplayValue("Pass")]
        Pass = 0,

        [StringValue("Fail")]
        [DisplayValue("Fail")]
        Fail = 1,

        [StringValue("Aborted")]
        [DisplayValue("Aborted")]
        Aborted = 2,

        [StringValue("Unknown")]
        [DisplayValue("Unknown")]
        Unknown = 3,

        [StringValue("Skip")]
        [DisplayValue("Skip")]
        Skip = 4,
    }
}
