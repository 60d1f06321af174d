/*
 * A diagnostic action with no settings of its own; it reports the ReplaceSuspectSet type.
 */
using EVRALIX.Project.Tests;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.DiagnosticActions
{
    public class ReplaceSuspectSet : DiagnosticAction
    {
        public override DiagnosticActionType type => DiagnosticActionType.ReplaceSuspectSet;

        public ReplaceSuspectSet() { }
    }
}
