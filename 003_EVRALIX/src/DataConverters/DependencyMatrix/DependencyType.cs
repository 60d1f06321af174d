using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    /// An enumerated type for the dependency types.
    /// </summary>
    public enum DependencyType
    {
        /// <summary>
        /// Represents failure modes.
        /// </summary>
        [StringValue("FailureModes"), DisplayValue("Failure Modes")]
        FailureModes,

        /// <summary>
        /// Represents functions.
        /// </summary>
        [StringValue("Functions"), DisplayValue("Functions")]
        Functions
    }
}
