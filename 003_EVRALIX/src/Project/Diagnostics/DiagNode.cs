/*
 * Holds one DiagnosticStep as the node's current step.
 */
namespace EVRALIX.Project.Diagnostics
{
    public class DiagNode
    {
        public DiagnosticStep CurrentStep { get; set; }
    }
}
