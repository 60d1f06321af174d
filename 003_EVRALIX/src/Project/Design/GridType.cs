using EVRALIX.Enums;

namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Type of grid to use when drawing a hierarchy.
    /// </summary>
    public enum GridType
    {
        /// <summary>
        /// The string values contain spaces, so they differ from the member names. Parsing by name
        /// and parsing by string value are not interchangeable.
        /// </summary>
        [StringValue("None")]
        None,

        [StringValue("Dot Grid")]
        DotGrid,

        [StringValue("Line Grid")]
        LineGrid
    }
}
