using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.PanelDefaults
{
    /// <summary>
    /// Where the Test Results panel docks.
    /// </summary>
    public class TestResultsDefaults : AbstractPanelDefaults
    {
        public override string Name => "Test Results";
        public override string LocationKey => "TestResultsLocation";
        public override DockLocation DefaultLocationKey => DockLocation.Bottom;
    }
}
