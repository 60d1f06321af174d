/*
 * Byte enum for a subset's root failure level: Function (0) or FailureMode (1).
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Subsets
{
    public enum SubsetRootFailureType : byte  
    {
        [StringValue("Function")]
        [DisplayValue("Function")]
        Function = 0,
        [StringValue("FailureMode")]
        [DisplayValue("Failure Mode")]
        FailureMode = 1,
    }
}
