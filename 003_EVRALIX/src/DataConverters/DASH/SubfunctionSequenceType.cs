using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the subfunction sequence options.
    /// </summary>
    public enum SubfunctionSequenceType : byte
    {
        /// <summary>
        /// Sequence type unspecified.
        /// </summary>
        [StringValue("Unspecified"), DisplayValue("Unspecified"), Description("Unspecified")]
        Unspecified,

        /// <summary>
        /// Create one sequence with separate subfunctions for each diagnostic step and test.
        /// </summary>
        [StringValue("SubfunctionsForSteps"), DisplayValue("Subfunctions for tests and steps are combined."), Description("Subfunctions are generated for each diagnostic step and tests are embedded in the diagnostic step subfunction.")]
        SubfunctionsForSteps,

        /// <summary>
        /// Creates one sequence with subfunctions for each diagnostic step and one for each test.
        /// </summary>
        [StringValue("SubfunctionsForTestsAndSteps"), DisplayValue("Subfunctions for tests and steps are seperated."), Description("Subfunctions are generated for each diagnostic step which call a test subfunction.")]
        SubfunctionsForTestsAndSteps
    }
}
