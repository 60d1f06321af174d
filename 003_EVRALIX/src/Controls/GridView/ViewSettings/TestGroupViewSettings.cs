using Avalonia.Controls;
using Avalonia.Data;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project.Tests;
using EVRALIX.Workbench;

namespace EVRALIX.Controls.GridView.ViewSettings;

/// <summary>
/// Grid of the design's test groups (the selection holds none of its own): the name column, then
/// the checked details.
/// </summary>
public class TestGroupViewSettings : AbstractViewSettings
{
    private static readonly GridContextItem[] _testGroupDetails =
    [
        new GridContextItem("Context", GridDataType.String, ContextItemType.ItemDetails, true),
        new GridContextItem("Description", GridDataType.String, ContextItemType.ItemDetails, true)
    ];

    public override GridContentsType ContentsType => GridContentsType.TestGroups;

    public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
    {
        if (diagnostic?.Design == null) return;

        GridViewTreeNode node = new() { Name = "Test Group Details" };
        rootList.Add(node);
        UpdateNode(node, _testGroupDetails);
    }

    public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
    {
        if (node == null) return;

        if (node.Name == "Test Group Details")
            AddRemoveChildren(node, _testGroupDetails);
        else if (node.IsChecked)
            SelectedColumns.Add(node.Item);
        else
            SelectedColumns.Remove(node.Item);
    }

    public override void InitializeGrid(DataGrid gridView)
    {
        GridContextItem item = new("Test Group Name", GridDataType.String, ContextItemType.ItemDetails, false, Colors.AliceBlue.ToSKColor()) { MinimumColumnWidth = 200 };
        gridView.Columns.Add(new DataGridTextColumn { Header = item.ColumnName, MinWidth = 200, Tag = item, Binding = new Binding("Values[0]") { Mode = BindingMode.TwoWay } });
        BuildGridColumns(gridView);
    }

    public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, string filter)
    {
        if (diagnostic?.Design == null) return;

        PreFill(gridView, out int selectedIndex, out GridContextItem? filterColumn);
        if (filterColumn == null) return;

        List<object[]> rows = new();
        List<object> rowObjects = new();
        foreach (TestGroup testGroup in diagnostic.Design.TestGroups)
        {
            if (!RowIsNotFiltered(testGroup, filter, filterColumn, diagnostic)) continue;

            // Slot 0 holds the test group, slot 1 its name, selected column j goes in j + 2.
            object[] values = new object[SelectedColumns.Count + 2];
            values[0] = testGroup;
            values[1] = testGroup.Name;
            for (int j = 0; j < SelectedColumns.Count; j++)
                values[j + 2] = GetDetail(testGroup, SelectedColumns[j].ColumnName);

            rows.Add(values);
            rowObjects.Add(testGroup);
        }

        PostFillAndSelect(gridView, rows, rowObjects, filterColumn, selectedIndex);
    }

    private static object? GetDetail(TestGroup testGroup, string columnName)
    {
        return columnName switch
        {
            "Test Group Name" => testGroup.Name,
            "Context" => testGroup.Context,
            "Description" => testGroup.Description,
            _ => null
        };
    }

    public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
    {
        if (item == null || string.IsNullOrWhiteSpace(filter) || rowobject is not TestGroup testGroup) return true;

        return GetDetail(testGroup, item.ColumnName)?.ToString()?.Contains(filter, StringComparison.CurrentCultureIgnoreCase) ?? true;
    }

    public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
    {
        if (diagnostic?.Design == null || contextItem == null || selectedObject is not TestGroup testGroup) return;

        if (contextItem.ColumnName == "Test Group Name" && value is string name)
        {
            testGroup.Name = name;
            diagnostic.Design.UpdateRequired = true;
        }
    }

    public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
    {
        if (contextItem?.ColumnName == "Test Group Name" && value is string name)
            dynamicRow.UpdateValue(contextItem.ColumnName, name);
    }
}
