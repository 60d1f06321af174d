/*
 * Supplies AbstractPanelDefaults with this panel's display name, its location key and its default
 * dock side, here DockLocation.Right, each as a fixed value.
 */
using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.PanelDefaults
{
    /// <summary>
    /// Where the Object Properties panel docks.
    /// </summary>
    public class ObjectPropertiesDefaults : AbstractPanelDefaults
    {
        public override string Name => "Object Properties";
        public override string LocationKey => "ObjectPropertiesLocation";
        public override DockLocation DefaultLocationKey => DockLocation.Right;
    }
}
