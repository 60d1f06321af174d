using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    /// An enumerated type for the matrix orientations.
    /// </summary>
    public enum MatrixOrientation
    {
        /// <summary>
        /// Represents failures on top.
        /// </summary>
        [StringValue("FailuresOnTop"), DisplayValue("Failures in columns/Tests in rows")]
        FailuresOnTop,

        /// <summary>
        /// Represents tests on top.
        /// </summary>
        [StringValue("TestsOnTop"), DisplayValue("Tests in columns/Failures in rows")]
        TestsOnTop,
    }
}
