using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.PanelDefaults
{
    /// <summary>
    /// Where the Diagnostic Flow Diagram panel docks.
    /// </summary>
    public class DiagnosticFlowDiagramDefaults : AbstractPanelDefaults
    {
        public override string Name => "Diagnostic Flow Diagram";
        public override string LocationKey => "DiagnosticFlowDiagramLocation";
        public override DockLocation DefaultLocationKey => DockLocation.Right;
    }
}
