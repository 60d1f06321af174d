/*
 * Holds the layout items for test nodes; the constructor creates an empty collection so TestItems
 * starts non-null.
 */
namespace EVRALIX.Controls.DiagnosticFlow
{
    public class TestNodePaintSettings
    {
        public NodeLayoutItemCollection TestItems { get; set; }
        public TestNodePaintSettings()
        {
            TestItems = new NodeLayoutItemCollection();
        }
    }
}
