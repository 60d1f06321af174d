/*
 * Byte enum marking a condition as Precondition (0) or Postcondition (1); the StringValue keys are
 * lowercase.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public enum ConditionType : byte
    {
        [StringValue("precondition")]
        [DisplayValue("Precondition")]
        Precondition = 0,
        [StringValue("postcondition")]
        [DisplayValue("Postcondition")]
        Postcondition = 1,
    }
}
