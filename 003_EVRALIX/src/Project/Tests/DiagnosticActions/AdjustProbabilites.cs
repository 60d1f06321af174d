/*
 * A diagnostic action with no settings of its own; it reports the AdjustProbabilities type and
 * shows as "Adjust Probabilities" in text.
 */
using EVRALIX.Project.Tests;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.DiagnosticActions
{
    public class AdjustProbabilites : DiagnosticAction
    {
        public override DiagnosticActionType type => DiagnosticActionType.AdjustProbabilities;

        public AdjustProbabilites() { }

        public override string ToString()
        {
            return "Adjust Probabilities";
        }
    }
}
