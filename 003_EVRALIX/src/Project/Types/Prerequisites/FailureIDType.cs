/*
 * Byte-backed choice of identifier kind; stored strings carry an _ID suffix that display labels
 * drop.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Prerequisites
{
    public enum FailureIDType : byte
    {
        [StringValue("Function_ID")]
        [DisplayValue("Function")]
        Function = 0,

        [StringValue("FailureMode_ID")]
        [DisplayValue("Failure Mode")]
        FailureMode = 1,
    }
}
