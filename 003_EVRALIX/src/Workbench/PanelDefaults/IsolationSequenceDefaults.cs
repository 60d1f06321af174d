/*
 * Overrides AbstractPanelDefaults with this panel's shown name, its location key string, and
 * DockLocation.Bottom as the dock side used by default.
 */
using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.PanelDefaults
{
    /// <summary>
    /// Where the Isolation Sequence panel docks.
    /// </summary>
    public class IsolationSequenceDefaults : AbstractPanelDefaults
    {
        public override string Name => "Isolation Sequence";
        public override string LocationKey => "IsolationSequenceLocation";
        public override DockLocation DefaultLocationKey => DockLocation.Bottom;
    }
}
