using System.Collections.Generic;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// The steps that share one ID (a test, root function or root failure mode).
    /// </summary>
    public class EquivalentIDs
    {
        public int ID { get; }
        public List<DiagnosticStep> EquivalentSteps { get; } = new List<DiagnosticStep>();

        public EquivalentIDs(int id)
        {
            ID = id;
        }
    }
}
