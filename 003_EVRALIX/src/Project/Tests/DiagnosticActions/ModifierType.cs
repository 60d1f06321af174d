/*
 * Int enum with fixed values: Remove is 0, RemoveAllExcept is 1.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.DiagnosticActions
{
    public enum ModifierType : int
    {
        [StringValue("Remove")]
        Remove = 0,
        [StringValue("RemoveAllExcept")]
        RemoveAllExcept = 1,
    }
}
