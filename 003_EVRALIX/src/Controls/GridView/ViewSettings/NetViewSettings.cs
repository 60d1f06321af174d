/*
 * Shows nets of the design in a grid: a fixed, editable name column plus optional columns for the
 * parent assembly, its context and the net's ports, chosen by checking nodes in a tree.
 * FillViewControlTree builds that tree, and TreeControlAfterCheck turns checks into entries of
 * SelectedColumns. InitializeGrid adds the name column before BuildGridColumns adds the rest.
 * FillGrid turns the selected nets into one value array per row and drops rows that
 * RowIsNotFiltered rejects. Name edits reach the net through UpdateObject and the displayed row
 * through UpdateCell.
 */
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Data;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Workbench;
using SkiaSharp;
using System;
using System.Text;

namespace EVRALIX.Controls.GridView.ViewSettings;

public class NetViewSettings : AbstractViewSettings
{
    public override GridContentsType ContentsType => GridContentsType.Nets;

    /// <summary>
    /// Optional columns offered under the "Net Details" tree node; the case labels in FillGrid and
    /// RowIsNotFiltered use these same names.
    /// </summary>
    private static readonly GridContextItem[] _netDetails;
    public static GridContextItem[] NetDetails => _netDetails;

    static NetViewSettings()
    {
        _netDetails = 
        [
            new("Parent Assembly", GridDataType.String, ContextItemType.ItemDetails, true),
            new("Assembly Context", GridDataType.String, ContextItemType.ItemDetails, true),
            new("Ports", GridDataType.String, ContextItemType.ItemDetails, true)
        ];
    }

    public NetViewSettings() : base()
    {
    }

    /// <summary>
    /// Adds one root node whose children are the three net detail items; nothing is added when no
    /// design is loaded.
    /// </summary>
    public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
    {
        if (diagnostic == null) return;
        if (diagnostic.Design == null) return;

        GridViewTreeNode n = new() { Name = "Net Details" };
        rootList.Add(n);

        UpdateNode(n, _netDetails);
    }

    /// <summary>
    /// The "Net Details" parent node only syncs its children via AddRemoveChildren. Any other node
    /// carries one column item, and its checked state adds that item to or removes it from
    /// SelectedColumns, which FillGrid later walks in order.
    /// </summary>
    public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
    {
        if (diagnostic == null) return;
        if (diagnostic.Design == null) return;
        if (node == null) return;

        if (node.Name == "Net Details")
        {
            AddRemoveChildren(node, NetDetails);

            return;
        }
        else
        {
            GridContextItem? item = node.Item;
            if (item != null)
            {
                if (node.IsChecked)
                {
                    SelectedColumns.Add(item);
                }
                else
                {
                    SelectedColumns.Remove(item);
                }
            }
        }
    }

    public override void InitializeGrid(Avalonia.Controls.DataGrid gridView)
    {
        // Name column item, kept out of _netDetails and so not offered in the tree; it becomes the
        // Tag of the first grid column, which FillGrid skips by reading headers from index 1.
        GridContextItem item = new("Net Name", GridDataType.String, ContextItemType.ItemDetails, false, EVRALIX.Draw.Colors.AliceBlue.ToSKColor())
        {
            MinimumColumnWidth = 200
        };

        DataGridTextColumn nameColumn = new()
        {
            Header = "Net Name",
            IsReadOnly = false,
            MinWidth = 200,
            Tag = item,
            Binding = new Binding("Values[0]") { Mode = BindingMode.TwoWay },
        };

        gridView.Columns.Add(nameColumn);

        // Called after the name column is added: FillGrid reads the header of grid column j + 1
        // for the j-th selected column, which counts on the name column being first.
        BuildGridColumns(gridView);
    }

    public override void FillGrid(Avalonia.Controls.DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, string filter)
    {
        if (diagnostic == null) return;
        ProjectData? design = diagnostic.Design;
        if (design == null) return;

        // PreFill supplies the row index to reselect and the column item used for filtering; with
        // no such item nothing is filled.
        PreFill(gridView, out int selectedIndex, out GridContextItem? firstNonFilteredOutItem);

        if (firstNonFilteredOutItem == null) return;

        SelectedNetCollection selectedNets = selectedObjects.Nets;

        // Both the hierarchy selection and the all-nets flag add every net whose HierID equals the
        // current hierarchy object's ParentID, writing into the selection collection itself and
        // skipping nets already in it.
        if (selectedObjects.HierDataIsSelected)
        {
            foreach (Net n in design.Nets)
            {
                if (n.HierID == selectedObjects.CurrentHierDataObject?.ParentID)
                {
                    if (!selectedNets.Contains(n)) selectedNets.Add(n);
                }
            }
        }

        if (selectedObjects.AllNets)
        {
            foreach (Net n in design.Nets)
            {
                if (n.HierID == selectedObjects.CurrentHierDataObject?.ParentID)
                {
                    if (!selectedNets.Contains(n)) selectedNets.Add(n);
                }
            }
        }

        int count = selectedNets.Count;
        if (count <= 0) return;

        int selectedColumnsCount = SelectedColumns.Count;

        // Each row array holds the net in slot 0, its name in slot 1 and one slot per selected
        // column from 2 on; items lists the kept nets in the same row order.
        List<object[]> list = new List<object[]>(count);
        List<object> items = new List<object>(count);
        StringBuilder builder = new();

        for (int i = 0; i < count; ++i)
        {
            Net item = selectedNets[i];
            // Null entries and rows rejected by the filter are skipped before either list grows,
            // so items and list stay aligned.
            if (item == null || !RowIsNotFiltered(item, filter, firstNonFilteredOutItem, diagnostic)) continue;

            items.Add(item);

            object[] values = new object[SelectedColumns.Count + 2];
            values[0] = item;
            values[1] = item.Name;

            // Looked up at most once per row and shared by the two assembly columns; a null result
            // is looked up again on the next use.
            IItemObject? parentObject = null;
            for (int j = 0; j < selectedColumnsCount; ++j)
            {
                string header = (string)(gridView.Columns[j + 1].Header ?? string.Empty);
                GridContextItem contextItem = SelectedColumns[j];
                switch (header)
                {
                    case "Parent Assembly":
                        {
                            if (design == null) continue;

                            parentObject ??= design.FindItemOrObjectByID(item.Parent_Item_ID, item.Parent_Object_ID);

                            values[j + 2] = parentObject;
                            break;
                        }
                    case "Assembly Context":
                        {
                            if (design == null) continue;
                            parentObject ??= design.FindItemOrObjectByID(item.Parent_Item_ID, item.Parent_Object_ID);
                            // When no parent is found, continue moves on to the next column and
                            // leaves this slot null rather than holding empty text.
                            if (parentObject == null) continue;

                            values[j + 2] = parentObject.GetContext();
                            break;
                        }
                    case "Ports":
                        {
                            // One line per port as "Parent::Port", with "<Unknown Object>" for a
                            // port without a parent object; ports A on U1 and B with no parent
                            // give "U1::A\r\n<Unknown Object>::B". The builder is shared across
                            // rows, hence the Clear.
                            builder.Clear();
                            foreach (Port port in item.Ports)
                            {
                                if (builder.Length > 0)
                                {
                                    builder.Append("\r\n");
                                }

                                builder.Append(string.Format("{0}::{1}", port.ParentObject?.Name ?? "<Unknown Object>", port.Name));
                            }

                            values[j + 2] = builder.ToString();
                            break;
                        }
                }
            }

            list.Add(values);
        }

        PostFillAndSelect(gridView, list, items, firstNonFilteredOutItem, selectedIndex, null);
    }

    /// <summary>
    /// Returns true to keep a row: a missing design, column item or filter, or a row that is not a
    /// Net, keeps it. Otherwise the filter is matched as a case-insensitive substring of the one
    /// column named by item, so filter "vcc" keeps net "VCC_3V3" when that column is "Net Name".
    /// </summary>
    public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
    {
        ProjectData? design = diagnostic?.Design;
        if (design == null) return true;
        if (item == null) return true;
        if (string.IsNullOrWhiteSpace(filter)) return true;

        string lowerFilter = filter.ToLower();
        string columnName = item.ColumnName;

        if (rowobject is not Net net) return true;

        switch (columnName)
        {
            case "Net Name":
                return net.Name.ToLowerInvariant().Contains(lowerFilter, StringComparison.InvariantCultureIgnoreCase);

            case "Parent Assembly":
                {
                    if (design != null)
                    {
                        IItemObject? parentObject = design.FindItemOrObjectByID(net.Parent_Item_ID, net.Parent_Object_ID);
                        if (parentObject != null) return parentObject.Name.ToLowerInvariant().Contains(lowerFilter, StringComparison.InvariantCultureIgnoreCase);
                    }

                    // A net whose parent cannot be found falls through to the final return false
                    // and is hidden.
                    break;
                }

            case "Assembly Context":
                {
                    if (design == null) return false;
                    IItemObject? parentObject = design.FindItemOrObjectByID(net.Parent_Item_ID, net.Parent_Object_ID);
                    if (parentObject == null) return false;

                    return parentObject.GetContext().ToLowerInvariant().Contains(lowerFilter, StringComparison.InvariantCultureIgnoreCase);
                }

            // Rebuilds the same joined port text FillGrid shows, so the filter is tested against
            // exactly what the cell displays.
            case "Ports":
                {
                    StringBuilder builder = new(100);
                    foreach (Port port in net.Ports)
                    {
                        if (builder.Length > 0) builder.Append("\r\n");
                        builder.Append(string.Format("{0}::{1}", port.ParentObject?.Name ?? "<Unknown Object>", port.Name));
                    }

                    return builder.ToString().ToLowerInvariant().Contains(lowerFilter, StringComparison.InvariantCultureIgnoreCase);
                }

            // Columns without a case here never hide a row.
            default: return true;
        }

        return false;
    }

    /// <summary>
    /// Only the name column is written back: a string value renames the net and marks the design as
    /// needing an update, while other columns and non-string values are ignored.
    /// </summary>
    public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
    {
        ProjectData? design = diagnostic?.Design;
        if (design == null) return;
        if (contextItem == null) return;
        if (selectedObject is not Net net) return;

        if (contextItem.ColumnName.Equals("Net Name"))
        {
            if (value is string newName)
            {
                net.Name = newName;
                if (design != null) design.UpdateRequired = true;
            }
        }
    }

    /// <summary>
    /// Row-side counterpart of UpdateObject, storing the new name under the column's name so the
    /// displayed row matches the renamed net.
    /// </summary>
    public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
    {
        if (diagnostic?.Design == null) return;
        if (contextItem == null) return;

        string columnName = contextItem.ColumnName;

        if (columnName.Equals("Net Name"))
        {
            if (value is string newName)
            {
                dynamicRow.UpdateValue(columnName, newName);
            }
        }
    }
}
