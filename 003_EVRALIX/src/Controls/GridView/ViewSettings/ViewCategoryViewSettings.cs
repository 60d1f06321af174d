/*
 * Supplies the grid settings for view categories, using the same steps as the other view settings.
 * A single static "Description" column is offered under one picker root; the name column is fixed
 * at index 0 and read-only. FillGrid builds rows whose slot 0 holds the category and slot 1 its
 * name, with the description in the slot of any column headed "Description". UpdateObject and
 * UpdateCell handle only the name and description, and only string values.
 */
using Avalonia.Controls;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project.Types;
using EVRALIX.Project.Views;
using EVRALIX.Workbench;

namespace EVRALIX.Controls.GridView.ViewSettings;

public class ViewCategoryViewSettings : AbstractViewSettings
{
    /// <summary>
    /// The only optional column, created without a background colour.
    /// </summary>
    private static readonly GridContextItem[] _categoryDetails;

    public override GridContentsType ContentsType => GridContentsType.ViewCategories;

    public static GridContextItem[] CategoryDetails => _categoryDetails;

    static ViewCategoryViewSettings()
    {
        _categoryDetails =
        [
            new GridContextItem("Description", GridDataType.String, ContextItemType.ItemDetails, false)
        ];
    }

    public ViewCategoryViewSettings() : base() { }

    public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic? diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
    {
        if (diagnostic == null) return;

        GridViewTreeNode itemDetailsRoot = new()
        {
            Name = "View Category Details",
        };
        rootList.Add(itemDetailsRoot);
        UpdateNode(itemDetailsRoot, _categoryDetails);
    }

    /// <summary>
    /// Has no diagnostic check. The root toggles its children, and a GridContextItem leaf is added
    /// to SelectedColumns or removed from it according to its checked state.
    /// </summary>
    public override void TreeControlAfterCheck(GridViewTreeNode? node, WorkbenchDiagnostic? diagnostic)
    {
        if (node != null)
        {
            if (node.Name == "View Category Details")
            {
                AddRemoveChildren(node, _categoryDetails);
                return;
            }
            else if (node.Item is GridContextItem contextItem)
            {
                if (node.IsChecked)
                    SelectedColumns.Add(contextItem);
                else
                    SelectedColumns.Remove(contextItem);
            }
        }
    }

    public override void InitializeGrid(DataGrid gridView)
    {
        // The name column is read-only in the grid even though its binding is two-way and
        // UpdateObject can write a name.
        GridContextItem nameItem = new("View Category Name", GridDataType.String, ContextItemType.ItemDetails, false, Colors.AliceBlue.ToSKColor())
        {
            MinimumColumnWidth = 200
        };

        DataGridTextColumn nameColumn = new()
        {
            Header = nameItem.ColumnName,
            IsReadOnly = true,
            MinWidth = nameItem.MinimumColumnWidth,
            Binding = new Avalonia.Data.Binding("Values[0]") { Mode = Avalonia.Data.BindingMode.TwoWay },
            Tag = nameItem,
        };

        gridView.Columns.Add(nameColumn);

        BuildGridColumns(gridView);
    }

    /// <summary>
    /// Builds one row per selected category that passes the filter, keeping rows and rowObjects in
    /// the same order.
    /// </summary>
    public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic? diagnostic, string filter)
    {
        if (diagnostic == null) return;
        if (diagnostic.Design == null) return;

        PreFill(gridView, out int originalIndex, out GridContextItem? filterColumn);
        if (filterColumn == null) return;

        SelectedViewCategoryCollection viewCategories = selectedObjects.ViewCategories;
        int count = viewCategories.Count;
        if (count <= 0) return;

        int numCols = SelectedColumns.Count;

        List<object[]> rows = new(count);
        List<object> rowObjects = new(count);

        for (int k = 0; k < count; k++)
        {
            ViewCategory vc = viewCategories[k];

            if (!RowIsNotFiltered(vc, filter, filterColumn, diagnostic)) continue;

            rowObjects.Add(vc);

            // Slot j+2 is filled only when grid column j+1 is headed "Description"; other slots
            // stay null.
            object[] values = new object[SelectedColumns.Count + 2];
            values[0] = vc!;
            values[1] = vc!.Name;
            for (int j = 0; j < numCols; j++)
            {
                string? colName = gridView.Columns[j + 1].Header?.ToString() ?? "";
                if (colName == "Description") values[j + 2] = vc.Description;
            }
            rows.Add(values);
        }
        // Passes null masks because no column here needs one.
        PostFillAndSelect(gridView, rows, rowObjects, filterColumn, originalIndex, null);
    }

    /// <summary>
    /// Returns true to keep a row. The name and description columns filter by case-insensitive
    /// substring; every other column, blank filter or non-category object keeps the row.
    /// </summary>
    public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem? item, WorkbenchDiagnostic? diagnostic)
    {
        if (diagnostic == null) return true;
        if (item == null) return true;
        if (string.IsNullOrWhiteSpace(filter)) return true;

        string filterLower = filter.ToLower();

        string columnName = item.ColumnName;

        if (rowobject is not ViewCategory vc) return true;

        switch (columnName)
        {
            case "View Category Name":
                return vc.Name.ToLower().Contains(filterLower, StringComparison.CurrentCultureIgnoreCase);

            case "Description":
                return vc.Description.ToLower().Contains(filterLower, StringComparison.CurrentCultureIgnoreCase);

            default:
                return true;
        }
    }

    /// <summary>
    /// Writes only string values into Name or Description. Unlike the test settings, it sets no
    /// UpdateRequired flag on the project.
    /// </summary>
    public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem? contextItem, object? value, WorkbenchDiagnostic? diagnostic)
    {
        if (diagnostic == null) return;
        if (diagnostic.Design == null) return;

        if (contextItem == null) return;

        if (selectedObject is not ViewCategory vc) return;

        string? columnName = contextItem.ColumnName;

        if (columnName.Equals("View Category Name"))
        {
            if (value is string s)
            {
                vc.Name = s;
            }
        }
        else if (columnName.Equals("Description"))
        {
            if (value is string s)
            {
                vc.Description = s;
            }
        }
    }
    /// <summary>
    /// Updates only the row's displayed value for name or description strings, without changing the
    /// category itself.
    /// </summary>
    public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem? contextItem, object? value, WorkbenchDiagnostic? diagnostic)
    {
        if (diagnostic == null) return;
        if (diagnostic.Design == null) return;
        if (contextItem == null) return;
        if (contextItem.ColumnName.Equals("View Category Name") || contextItem.ColumnName.Equals("Description"))
        {
            if (value is string s)
            {
                dynamicRow.UpdateValue(contextItem.ColumnName, s);
            }
        }
    }
}
