/*
 * Shows the overlay references in the current selection as a single read-only column of their
 * text, with no option tree and no editing. FillGrid builds each row from the reference and its
 * ToString text, and filtering searches that same text whichever filter column PreFill reports.
 * The empty tree and update methods let the shared grid calls pass through without effect for this
 * content type.
 */
using Avalonia.Controls;
using Avalonia.Data;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project.Overlays;
using EVRALIX.Workbench;

namespace EVRALIX.Controls.GridView.ViewSettings;

/// <summary>
/// Grid of the selected overlay references, one read-only name column; there are no detail
/// columns to choose.
/// </summary>
public class OverlayViewSettings : AbstractViewSettings
{
    public override GridContentsType ContentsType => GridContentsType.OverlayReferences;

    /// <summary>No detail columns, so the option tree stays empty and no check reaches the settings.</summary>
    public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
    {
    }

    public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
    {
    }

    public override void InitializeGrid(DataGrid gridView)
    {
        // The column is marked read-only on the grid, so its cells cannot be edited.
        GridContextItem item = new("Overlay Reference", GridDataType.String, ContextItemType.ItemDetails, true, Colors.AliceBlue.ToSKColor()) { MinimumColumnWidth = 200 };
        gridView.Columns.Add(new DataGridTextColumn { Header = item.ColumnName, IsReadOnly = true, MinWidth = 200, Tag = item, Binding = new Binding("Values[0]") });
        BuildGridColumns(gridView);
    }

    public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, string filter)
    {
        if (diagnostic?.Design == null) return;

        PreFill(gridView, out int selectedIndex, out GridContextItem? filterColumn);
        // With no filter column from PreFill, no rows are built.
        if (filterColumn == null) return;

        List<object[]> rows = new();
        List<object> rowObjects = new();
        foreach (OverlayReference reference in selectedObjects.OverlayReferences)
        {
            if (!RowIsNotFiltered(reference, filter, filterColumn, diagnostic)) continue;

            // Each row is the reference followed by its text; there are no detail slots.
            rows.Add([reference, reference.ToString()]);
            rowObjects.Add(reference);
        }

        PostFillAndSelect(gridView, rows, rowObjects, filterColumn, selectedIndex);
    }

    public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
    {
        // The item argument is not consulted: the text of the reference is always what is
        // searched.
        if (string.IsNullOrWhiteSpace(filter) || rowobject is not OverlayReference reference) return true;

        // Case-insensitive match in the current culture; a null ToString result keeps the row.
        return reference.ToString()?.Contains(filter, StringComparison.CurrentCultureIgnoreCase) ?? true;
    }

    /// <summary>The overlay reference column is read-only, so no edit reaches the model.</summary>
    public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
    {
    }

    public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
    {
    }
}
