using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.PanelDefaults
{
    /// <summary>
    /// Where the Suspect List panel docks.
    /// </summary>
    public class SuspectListDefaults : AbstractPanelDefaults
    {
        public override string Name => "Suspect List";
        public override string LocationKey => "SuspectListLocation";
        public override DockLocation DefaultLocationKey => DockLocation.Left;
    }
}
