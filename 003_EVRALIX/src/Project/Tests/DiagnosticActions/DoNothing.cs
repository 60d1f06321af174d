/*
 * A diagnostic action with no settings; it reports the DoNothing type and shows as "Do Nothing" in
 * text.
 */
using EVRALIX.Project.Tests;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.DiagnosticActions
{
    public class DoNothing : DiagnosticAction
    {
        public override DiagnosticActionType type => DiagnosticActionType.DoNothing;

        public DoNothing() { }

        public override string ToString()
        {
            return "Do Nothing";
        }
    }
}
