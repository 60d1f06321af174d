/*
 * Names the Guided Troubleshooting panel, gives its location key, and docks it on the right by
 * default, like the Diagnostic Flow Diagram panel.
 */
using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.PanelDefaults
{
    /// <summary>
    /// Where the Guided Troubleshooting panel docks.
    /// </summary>
    public class GuidedTroubleshootingDefaults : AbstractPanelDefaults
    {
        public override string Name => "Guided Troubleshooting";
        public override string LocationKey => "GuidedTroubleshootingLocation";
        public override DockLocation DefaultLocationKey => DockLocation.Right;
    }
}
