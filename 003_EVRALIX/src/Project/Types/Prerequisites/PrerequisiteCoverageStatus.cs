using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Prerequisites
{
    /// <summary>
    /// The comments on the members are copied from PrequisiteStatus. By name, the two states mean
    /// the coverage is proven good or is still under suspicion.
    /// </summary>
    public enum PrerequisiteCoverageStatus : byte
    {
        /// <summary>
        /// The test results must indicate passed.
        /// </summary>
        [StringValue("Proven Good")]
        ProvenGood = 0,

        /// <summary>
        /// The test results must indicate failed.
        /// </summary>
        [StringValue("Under Suspicion")]
        UnderSuspicion = 1,
    }
}
