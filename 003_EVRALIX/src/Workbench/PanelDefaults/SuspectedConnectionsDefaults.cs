/*
 * Sets this panel's defaults through AbstractPanelDefaults overrides: the name it shows, its
 * location key, and DockLocation.Bottom as the side it docks to by default.
 */
using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.PanelDefaults
{
    /// <summary>
    /// Where the Suspected Connections panel docks.
    /// </summary>
    public class SuspectedConnectionsDefaults : AbstractPanelDefaults
    {
        public override string Name => "Suspected Connections";
        public override string LocationKey => "SuspectedConnectionsLocation";
        public override DockLocation DefaultLocationKey => DockLocation.Bottom;
    }
}
