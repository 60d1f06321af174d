/*
 * Int enum: plain pass/fail (0), or pass/fail followed by entering parameter values (1).
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public enum TestParameterBehavior : int
    {
        [StringValue("Normal")]
        [DisplayValue("Normal Pass/Fail")]
        NormalPassFail = 0,
        [StringValue("EnterValues")]
        [DisplayValue("Pass/Fail then Enter Values")]
        EnterParameterValues = 1,
    }
}
