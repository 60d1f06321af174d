/*
 * Int enum of implementation kinds: PassFail 0, SelectConfiguration 1, RepairTest 2.
 */
namespace EVRALIX.Project.Tests
{
    public enum TestImplimentationType : int
    {
        PassFail = 0,
        SelectConfiguration = 1,
        RepairTest = 2,
    }
}
