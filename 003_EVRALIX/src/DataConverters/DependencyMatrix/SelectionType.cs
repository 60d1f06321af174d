using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    /// An enumerated type for the selection types.
    /// </summary>
    public enum SelectionType
    {
        /// <summary>
        /// Represents everything.
        /// </summary>
        [StringValue("Everything"), DisplayValue("Everything")]
        Everything,

        /// <summary>
        /// Represents a selection set.
        /// </summary>
        [StringValue("SelectionSet"), DisplayValue("Selection Set")]
        SelectionSet,

        /// <summary>
        /// Represents a combination subset.
        /// </summary>
        [StringValue("CombinationSubset"), DisplayValue("Combination Subset")]
        CombinationSubset
    }
}
