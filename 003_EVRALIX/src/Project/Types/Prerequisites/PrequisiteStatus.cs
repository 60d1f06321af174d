using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Prerequisites
{
    /// <summary>
    /// The PrequisiteStatus defines how the test results are compared to the prerequisite.
    /// </summary>
    public enum PrequisiteStatus : byte
    {
        /// <summary>
        /// The test results must indicate passed.
        /// </summary>
        [StringValue("Passed")]
        Passed = 0,

        /// <summary>
        /// The test results must indicate failed.
        /// </summary>
        [StringValue("Failed")]
        Failed = 1,

        /// <summary>
        /// The test results must indicate performed regardless of pass or fail status.
        /// </summary>
        [StringValue("Performed")]
        Performed = 2,

        /// <summary>
        /// The test results must indicate it was not performed.
        /// </summary>
        [StringValue("Not Performed")]
        NotPerformed = 3,
    }
}
