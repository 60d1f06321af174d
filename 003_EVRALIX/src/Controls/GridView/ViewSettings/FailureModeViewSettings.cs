using Avalonia.Controls;
using Avalonia.Data;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project.Design;
using EVRALIX.Workbench;

namespace EVRALIX.Controls.GridView.ViewSettings;

/// <summary>
/// Grid of the selected failure modes: the name column, then the checked details.
/// </summary>
public class FailureModeViewSettings : AbstractViewSettings
{
    private static readonly GridContextItem[] _failureModeDetails =
    [
        new GridContextItem("Context", GridDataType.String, ContextItemType.ItemDetails, true),
        new GridContextItem("Rate", GridDataType.Reliability, ContextItemType.ItemDetails, true)
    ];

    public override GridContentsType ContentsType => GridContentsType.FailureModes;

    public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
    {
        if (diagnostic?.Design == null) return;

        GridViewTreeNode node = new() { Name = "Failure Mode Details" };
        rootList.Add(node);
        UpdateNode(node, _failureModeDetails);
    }

    public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
    {
        if (node == null) return;

        if (node.Name == "Failure Mode Details")
            AddRemoveChildren(node, _failureModeDetails);
        else if (node.IsChecked)
            SelectedColumns.Add(node.Item);
        else
            SelectedColumns.Remove(node.Item);
    }

    public override void InitializeGrid(DataGrid gridView)
    {
        GridContextItem item = new("Failure Mode Name", GridDataType.String, ContextItemType.ItemDetails, false, Colors.AliceBlue.ToSKColor()) { MinimumColumnWidth = 200 };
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
        foreach (FailureMode failureMode in selectedObjects.FailureModes)
        {
            if (!RowIsNotFiltered(failureMode, filter, filterColumn, diagnostic)) continue;

            // Slot 0 holds the failure mode, slot 1 its name, selected column j goes in j + 2.
            object[] values = new object[SelectedColumns.Count + 2];
            values[0] = failureMode;
            values[1] = failureMode.Name;
            for (int j = 0; j < SelectedColumns.Count; j++)
                values[j + 2] = GetDetail(failureMode, SelectedColumns[j].ColumnName);

            rows.Add(values);
            rowObjects.Add(failureMode);
        }

        PostFillAndSelect(gridView, rows, rowObjects, filterColumn, selectedIndex);
    }

    private static object? GetDetail(FailureMode failureMode, string columnName)
    {
        return columnName switch
        {
            "Failure Mode Name" => failureMode.Name,
            "Context" => failureMode.Context,
            "Rate" => failureMode.Rate,
            _ => null
        };
    }

    public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
    {
        if (item == null || string.IsNullOrWhiteSpace(filter) || rowobject is not FailureMode failureMode) return true;

        return GetDetail(failureMode, item.ColumnName)?.ToString()?.Contains(filter, StringComparison.CurrentCultureIgnoreCase) ?? true;
    }

    public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
    {
        if (diagnostic?.Design == null || contextItem == null || selectedObject is not FailureMode failureMode) return;

        if (contextItem.ColumnName == "Failure Mode Name" && value is string name)
        {
            failureMode.Name = name;
            diagnostic.Design.UpdateRequired = true;
        }
    }

    public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
    {
        if (contextItem?.ColumnName == "Failure Mode Name" && value is string name)
            dynamicRow.UpdateValue(contextItem.ColumnName, name);
    }
}
