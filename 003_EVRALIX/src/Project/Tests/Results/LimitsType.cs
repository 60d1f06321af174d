/*
 * Marks test limits as Defined or Referenced; Defined is the zero default.
 */
namespace EVRALIX.Project.Tests.Results
{
    public enum LimitsType
    {
        Defined,
        Referenced,
    }
}
