/*
 * Shared grid behaviour for any named IID item: the subclass supplies a label, detail columns, the
 * rows and a lookup of detail values, and this class builds the option tree, columns, rows,
 * filtering and name edits from them. Label yields both the name column header and the tree group
 * name, so "Failure Mode" gives "Failure Mode Name" and "Failure Mode Details". Checking a child
 * node adds or removes its column in SelectedColumns, and FillGrid then lays out one value per
 * selected column. Only the name column writes back into the model.
 */
using Avalonia.Controls;
using Avalonia.Data;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project.IDs;
using EVRALIX.Workbench;

namespace EVRALIX.Controls.GridView.ViewSettings;

/// <summary>
/// Grid of named items: an editable "{Label} Name" column, then the checked details of the
/// "{Label} Details" group.
/// </summary>
public abstract class NamedItemViewSettings<T> : AbstractViewSettings where T : class, IID
{
    /// <summary>What one item is called, e.g. "Failure Mode".</summary>
    protected abstract string Label { get; }

    /// <summary>
    /// The detail columns offered as children of the details node in the option tree.
    /// </summary>
    protected abstract GridContextItem[] Details { get; }

    /// <summary>The items shown as rows.</summary>
    protected abstract IEnumerable<T> Items(SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic);

    /// <summary>The value of a detail column (the name column is handled here).</summary>
    protected abstract object? GetDetailValue(T item, string columnName);

    private string NameColumn => Label + " Name";

    private string DetailsNode => Label + " Details";

    public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
    {
        // Without a loaded design no group node is added, so the option tree stays empty.
        if (diagnostic?.Design == null) return;

        GridViewTreeNode node = new() { Name = DetailsNode };
        rootList.Add(node);
        UpdateNode(node, Details);
    }

    public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
    {
        if (node == null) return;

        // The group node toggles all its children; any other node is a single column, whose Item
        // joins or leaves SelectedColumns by its check state.
        if (node.Name == DetailsNode)
            AddRemoveChildren(node, Details);
        else if (node.IsChecked)
            SelectedColumns.Add(node.Item);
        else
            SelectedColumns.Remove(node.Item);
    }

    public override void InitializeGrid(DataGrid gridView)
    {
        // The name column is always the first grid column and is built here rather than through
        // SelectedColumns; its two-way binding lets cell edits flow back into the row.
        GridContextItem item = new(NameColumn, GridDataType.String, ContextItemType.ItemDetails, false, Colors.AliceBlue.ToSKColor()) { MinimumColumnWidth = 200 };
        gridView.Columns.Add(new DataGridTextColumn { Header = item.ColumnName, MinWidth = 200, Tag = item, Binding = new Binding("Values[0]") { Mode = BindingMode.TwoWay } });
        BuildGridColumns(gridView);
    }

    public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, string filter)
    {
        if (diagnostic?.Design == null) return;

        PreFill(gridView, out int selectedIndex, out GridContextItem? filterColumn);
        // With no filter column from PreFill, no rows are built and the grid is left as PreFill
        // left it.
        if (filterColumn == null) return;

        List<object[]> rows = new();
        List<object> rowObjects = new();
        foreach (T item in Items(selectedObjects, diagnostic))
        {
            // A row is skipped when its value in the filter column does not contain the filter
            // text.
            if (!RowIsNotFiltered(item, filter, filterColumn, diagnostic)) continue;

            // Slot 0 holds the item, slot 1 its name, selected column j goes in j + 2.
            object[] values = new object[SelectedColumns.Count + 2];
            values[0] = item;
            values[1] = item.Name;
            // For example, with Context and Rate selected a failure mode gets four slots: the
            // item, its name, its context and its rate.
            for (int j = 0; j < SelectedColumns.Count; j++)
                values[j + 2] = GetDetail(item, SelectedColumns[j].ColumnName);

            rows.Add(values);
            rowObjects.Add(item);
        }

        PostFillAndSelect(gridView, rows, rowObjects, filterColumn, selectedIndex);
    }

    private object? GetDetail(T item, string columnName)
    {
        // The name column can also be the filter column, so it is answered here before the
        // subclass lookup.
        return columnName == NameColumn ? item.Name : GetDetailValue(item, columnName);
    }

    public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
    {
        // A missing filter column, a blank filter or a row object of another type keeps the row.
        if (item == null || string.IsNullOrWhiteSpace(filter) || rowobject is not T row) return true;

        // Case-insensitive substring match in the current culture; a null value counts as a match,
        // so the row stays.
        return GetDetail(row, item.ColumnName)?.ToString()?.Contains(filter, StringComparison.CurrentCultureIgnoreCase) ?? true;
    }

    public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
    {
        if (diagnostic?.Design == null || contextItem == null || selectedObject is not T item) return;

        // Only text edits to the name column change the item, and they set UpdateRequired on the
        // design.
        if (contextItem.ColumnName == NameColumn && value is string name)
        {
            item.Name = name;
            diagnostic.Design.UpdateRequired = true;
        }
    }

    public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
    {
        // Mirrors a rename into the row's stored value; edits to other columns are ignored.
        if (contextItem?.ColumnName == NameColumn && value is string name)
            dynamicRow.UpdateValue(contextItem.ColumnName, name);
    }
}
