/*
 * Choices for showing time, stored as a single byte, with the strings and display names used for
 * them in text.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement.Details
{
    public enum ShowTimeType : byte
    {
        [StringValue("no")]
        [DisplayValue("No")]
        No = 0,
        [StringValue("elapsed")]
        [DisplayValue("Elapsed")]
        Elapsed = 1,
        [StringValue("Remaining")]
        [DisplayValue("Remaining")]
        Remaining = 2,        
    }
}
