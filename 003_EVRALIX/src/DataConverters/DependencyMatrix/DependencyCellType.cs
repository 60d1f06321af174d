namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    /// An enumerated type for the dependency cell types.
    /// </summary>
    public enum DependencyCellType
    {
        /// <summary>
        /// Represents a simple binary cell type.
        /// </summary>
        SimpleBinary,

        /// <summary>
        /// Represents a custom binary cell type.
        /// </summary>
        CustomBinary,

        /// <summary>
        /// Represents a custom 3-state cell type.
        /// </summary>
        CustomThreePart,

    }
}
