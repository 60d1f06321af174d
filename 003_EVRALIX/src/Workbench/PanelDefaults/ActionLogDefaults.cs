using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.PanelDefaults
{
    /// <summary>
    /// Where the Action Log panel docks.
    /// </summary>
    public class ActionLogDefaults : AbstractPanelDefaults
    {
        public override string Name => "Action Log";
        public override string LocationKey => "ActionLogLocation";
        public override DockLocation DefaultLocationKey => DockLocation.Bottom;
    }
}
