/*
 * Byte enum of requirement categories, each tagged with a StringValue equal to its member name;
 * Unspecified is 0, so an unset value reads as Unspecified.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Requirements
{
    public enum RequirementType : byte
    {
        [StringValue("Unspecified")]
        Unspecified,
        [StringValue("Equipment")]
        Equipment,
        [StringValue("Personnel")]
        Personnel,
        [StringValue("Training")]
        Training,
        [StringValue("Time")]
        Time,
        [StringValue("Approval")]
        Approval
    }
}
