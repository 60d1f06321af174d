/*
 * Fixes the three AbstractPanelDefaults values for this panel as constants: the name shown, the
 * location key, and the right edge as the default dock side.
 */
using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.PanelDefaults
{
    /// <summary>
    /// Where the Reference Documents panel docks.
    /// </summary>
    public class ReferenceDocumentsDefaults : AbstractPanelDefaults
    {
        public override string Name => "Reference Documents";
        public override string LocationKey => "ReferenceDocumentsLocation";
        public override DockLocation DefaultLocationKey => DockLocation.Right;
    }
}
