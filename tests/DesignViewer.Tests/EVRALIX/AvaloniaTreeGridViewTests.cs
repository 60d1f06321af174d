/*
 * Tests for AvaloniaTreeGridView, whose FlatRows list holds only the rows that expanding and
 * collapsing leave visible. The tests also check that cell controls let go of rows scrolled out of
 * view, and that MultiSelect drives the inner DataGrid's selection mode.
 */
using Avalonia.Controls;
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

        // Only the top node is visible before anything is expanded. The child one level below a
        // top-level node has Level 2.
        Assert.Single(grid.FlatRows);
        Assert.Equal(2, child.Level);

        grid.ExpandAll();
        Assert.Equal(new[] { parent, child, child.Nodes[0] }, grid.FlatRows);

        // Collapsing the parent hides both levels under it.
        grid.CollapseNode(parent);
        Assert.Single(grid.FlatRows);

        grid.ExpandNode(parent);   // child stayed expanded, so its own child shows again
        Assert.Equal(3, grid.FlatRows.Count);
    }

    [AvaloniaFact]
    public void RowsScrolledAwayAndBackLetGoOfTheirOldCellControls()
    {
        var grid = new AvaloniaTreeGridView();
        // The check box column is bound to cell index 0, which the edit below sets.
        grid.AddCheckBoxColumn("On", 0);
        for (int i = 0; i < 100; i++)
            grid.Nodes.Add(new AvaloniaTreeGridNode());
        var window = new Window { Content = grid };
        window.Show();
        // The view is scrolled to the last row and back, and each scroll is followed by a layout
        // pass, so rows at the top get their cell controls again.
        grid.DataGrid.ScrollIntoView(grid.FlatRows[^1], null);
        window.UpdateLayout();
        grid.DataGrid.ScrollIntoView(grid.FlatRows[0], null);
        window.UpdateLayout();
        int changes = 0;
        // The handler is attached only after scrolling, so it counts only changes caused by the
        // edit below.
        grid.CellValueChanged += (_, _) => changes++;

        grid.FlatRows[0].Cells[0].Value = true;

        Assert.Equal(1, changes);   // from the shown check box only
    }

    [AvaloniaFact]
    public void MultiSelectSetThroughSetValueMakesTheGridExtendedSelection()
    {
        var grid = new AvaloniaTreeGridView();

        // The property is set through SetValue rather than a CLR setter, and the inner DataGrid
        // still switches to Extended selection.
        grid.SetValue(AvaloniaTreeGridView.MultiSelectProperty, true);

        Assert.Equal(DataGridSelectionMode.Extended, grid.DataGrid.SelectionMode);
    }
}
