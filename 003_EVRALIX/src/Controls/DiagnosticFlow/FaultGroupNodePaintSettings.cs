/*
 * Holds the options that fault-group lines read when they build text and choose a layout, with
 * defaults set in the constructor.
 */
namespace EVRALIX.Controls.DiagnosticFlow
{
    public class FaultGroupNodePaintSettings
    {
        public FaultGroupNodePaintSettings()
        {
            DisplayMaintenanceTypeWithSize = true;
            FaultGroupDescriptionType = FaultGroupDescriptionType.CommonDeliminatedComponentList;
            // The default format gives context, a colon and the item name, as in U3:R12, or just
            // the name when there is no context.
            RepairItemDisplayFormat = "{Context:}{ItemName}";
            FaultGroupItems = new NodeLayoutItemCollection();
        }

        public bool DisplayMaintenanceTypeWithSize { get; set; }
        public FaultGroupDescriptionType FaultGroupDescriptionType { get; set; }
        public string RepairItemDisplayFormat { get; set; }
        public NodeLayoutItemCollection FaultGroupItems { get; set; }
    }
}
