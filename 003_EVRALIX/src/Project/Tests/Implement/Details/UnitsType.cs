/*
 * Time units for a timeout. TimeoutSettings stores them as a single byte and writes them as the
 * lowercase strings in XML. The byte values 0 to 6 run in order from nanoseconds to days.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement.Details
{
    public enum UnitsType : byte
    {
        [StringValue("nanoseconds")]
        [DisplayValue("Nanoseconds")]
        Nanoseconds = 0,
        [StringValue("microseconds")]
        [DisplayValue("Microseconds")]
        Microseconds = 1,
        [StringValue("milliseconds")]
        [DisplayValue("Milliseconds")]
        Milliseconds = 2,
        [StringValue("seconds")]
        [DisplayValue("Seconds")]
        Seconds = 3,
        [StringValue("minutes")]
        [DisplayValue("Minutes")]
        Minutes = 4,
        [StringValue("hours")]
        [DisplayValue("Hours")]
        Hours = 5,
        [StringValue("days")]
        [DisplayValue("Days")]
        Days = 6,
    }
}
