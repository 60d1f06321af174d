/*
 * Returns constant panel defaults through AbstractPanelDefaults overrides: the visible name, a
 * location key built from that name, and DockLocation.Bottom as the default side.
 */
using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.PanelDefaults
{
    /// <summary>
    /// Where the Resolution History panel docks.
    /// </summary>
    public class ResolutionHistoryDefaults : AbstractPanelDefaults
    {
        public override string Name => "Resolution History";
        public override string LocationKey => "ResolutionHistoryLocation";
        public override DockLocation DefaultLocationKey => DockLocation.Bottom;
    }
}
