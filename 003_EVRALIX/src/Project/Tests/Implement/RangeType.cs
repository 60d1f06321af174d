/*
 * Ways a range is given, as an explicit range, a tolerance or a percentage; Unspecified is zero,
 * the default of a new field.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public enum RangeType
    {
        [StringValue("Unspecified")]
        [DisplayValue("<Unspecified>")]
        Unspecified = 0,
        [StringValue("Range")]
        [DisplayValue("Range")]
        Range = 1,
        [StringValue("Tolerance")]
        [DisplayValue("Tolerance")]
        Tolerance = 2,
        [StringValue("Percentage")]
        [DisplayValue("Percentage")]
        Percentage = 3,
    }
}
