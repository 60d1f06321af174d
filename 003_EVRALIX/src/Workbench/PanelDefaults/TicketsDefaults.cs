/*
 * Gives AbstractPanelDefaults this panel's name, its location key and DockLocation.Bottom as the
 * default side, all as fixed expression-bodied values.
 */
using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.PanelDefaults
{
    /// <summary>
    /// Where the Tickets panel docks.
    /// </summary>
    public class TicketsDefaults : AbstractPanelDefaults
    {
        public override string Name => "Tickets";
        public override string LocationKey => "TicketsLocation";
        public override DockLocation DefaultLocationKey => DockLocation.Bottom;
    }
}
