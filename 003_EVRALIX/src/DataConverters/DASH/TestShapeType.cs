using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for test shape types.
    /// </summary>
    public enum TestShapeType
    {
        /// <summary>
        /// The test shape type is not specified.
        /// </summary>
        [StringValue("NotSpecified")]
        NotSpecified = 0,

        /// <summary>
        /// The test shape type is BIT Entry Test.
        /// </summary>
        [StringValue("BIT Entry")]
        BITEntry,

        /// <summary>
        /// The test shape type is User Decision Test.
        /// </summary>
        [StringValue("User Decision")]
        UserDecision,

        /// <summary>
        /// The test shape type is Data Decision Test.
        /// </summary>
        [StringValue("Data Decision")]
        DataDecision,

        /// <summary>
        /// The test shape type is Uncertainty Test.
        /// </summary>
        [StringValue("Uncertainty")]
        Uncertainty,

        /// <summary>
        /// The test shape type is Decision Switch Test.
        /// </summary>
        [StringValue("Decision Switch")]
        DecisionSwitch,

        /// <summary>
        /// The test shape type is IBIT Decision Test.
        /// </summary>
        [StringValue("IBIT Decision")]
        IBITDecision,

        /// <summary>
        /// The test shape type is Script Decision Test.
        /// </summary>
        [StringValue("Script Decision")]
        ScriptDecision
    }
}
