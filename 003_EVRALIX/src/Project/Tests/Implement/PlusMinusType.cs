/*
 * Tolerance or percentage choices for a plus/minus value, each with a stored string and a display
 * label.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public enum PlusMinusType
    {
        [StringValue("Unspecified")]
        [DisplayValue("<Unspecified>")]
        Unspecified = 0,
        [StringValue("Tolerance")]
        [DisplayValue("Tolerance")]
        Tolerance = 1,
        [StringValue("Percentage")]
        [DisplayValue("Percentage")]
        Percentage = 2,
    }
}
