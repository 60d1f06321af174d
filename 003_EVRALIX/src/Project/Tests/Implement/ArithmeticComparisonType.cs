/*
 * Tells comparisons whether CompareWith is a literal number or the name of a measurement.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    /// <summary>
    /// Comparisons write these values to binary project files as a single byte.
    /// </summary>
    public enum ArithmeticComparisonType : int
    {
        [StringValue("Unspecified")]
        [DisplayValue("<Unspecified>")]
        Unspecified = 0,
        [StringValue("measurement")]
        [DisplayValue("Measurement")]
        Measurement = 1,
        [StringValue("value")]
        [DisplayValue("Value")]
        Value = 2,
    }
}
