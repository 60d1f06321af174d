using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Prerequisites
{
    /// <summary>
    /// The PrequisiteCondition defines the conditions for when a function should perform the test as part of the diagnosis.
    /// </summary>
    public enum PrequisiteCondition : byte
    {
        /// <summary>
        /// The test should always be performed
        /// </summary>
        [StringValue("Always")]
        Always = 0,

        /// <summary>
        /// The test should only performed when the function is part of the candidate set.
        /// </summary>
        [StringValue("Only If Candidate")]
        OnlyIfCandidate = 1,

        /// <summary>
        /// The test should only be performed when there are other tests using the same item.
        /// </summary>
        [StringValue("Only If Diagnostically Meaningful")]
        OnlyIfDiagnosticallyMeaningful = 2,
    }


}
