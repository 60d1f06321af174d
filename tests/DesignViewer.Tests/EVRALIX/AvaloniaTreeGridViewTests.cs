using Avalonia.Headless.XUnit;
using EVRALIX.Controls;
using Xunit;

namespace DesignViewer.Tests.EvralixLib;

public class AvaloniaTreeGridViewTests
{
    [AvaloniaFact]
    public void ExpandAndCollapseShowAndHideChildRows()
    {
        var grid = new AvaloniaTreeGridView();
        var parent = new AvaloniaTreeGridNode();
        parent.Cells[0].Value = "Port";
        grid.Nodes.Add(parent);
        var child = new AvaloniaTreeGridNode();
        parent.Nodes.Add(child);
        child.Nodes.Add(new AvaloniaTreeGridNode());

        // New nodes start collapsed, so only the top row is listed. Top-level nodes are level 1,
        // which puts child at level 2.
        Assert.Single(grid.FlatRows);
        Assert.Equal(2, child.Level);

        grid.ExpandAll();
        Assert.Equal(new[] { parent, child, child.Nodes[0] }, grid.FlatRows);

        // Collapsing a node hides all of its descendants, whatever their own expanded state.
        grid.CollapseNode(parent);
        Assert.Single(grid.FlatRows);

        grid.ExpandNode(parent);   // child stayed expanded, so its own child shows again
        Assert.Equal(3, grid.FlatRows.Count);
    }
}
