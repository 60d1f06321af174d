namespace EVRALIX.Controls.DiagnosticFlow;
using EVRALIX.Project;

public class NodeLayoutPaintSettings
{
    /// <summary>
    /// These are the default widths and the default line order for test and fault group boxes. Each
    /// index gives a line's position in its box.
    /// </summary>
    public NodeLayoutPaintSettings(ProjectData design)
    {
        this.NodeWidth = 250;
        this.Design = design;

        // Set Test Panel items not selected list
        this.TestSettings = new TestNodePaintSettings();
        // Set the initial ordering/visibility of the Test node lines
        this.TestSettings.TestItems.AddByIndex(new TestNodeNameNode(0));
        this.TestSettings.TestItems.AddByIndex(new TestNameNode(1));
        this.TestSettings.TestItems.AddByIndex(new TestDescriptonNode(2));
        this.TestSettings.TestItems.AddByIndex(new TestOutcomeNode(3));

        // Set Fault Group Panel items not selected list
        this.FaultGroupSettings = new FaultGroupNodePaintSettings
        {
            FaultGroupDescriptionType = FaultGroupDescriptionType.ComponentList,
            DisplayMaintenanceTypeWithSize = true
        };
        // Set the initial ordering/visibility of the Fault Group node lines
        this.FaultGroupSettings.FaultGroupItems.AddByIndex(new FaultGroupNameNode(0));
        this.FaultGroupSettings.FaultGroupItems.AddByIndex(new FaultGroupSizeNode(1));
        this.FaultGroupSettings.FaultGroupItems.AddByIndex(new FaultGroupDescriptionNode(2));

    }

    public int NodeWidth { get; set; }
    public TestNodePaintSettings TestSettings { get; set; }
    public FaultGroupNodePaintSettings FaultGroupSettings { get; set; }
    public ProjectData Design { get; set; }
}
