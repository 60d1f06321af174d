/*
 * Lists object states of the design in a grid, with a read-only state name column and optional
 * columns for the owning object, its context and the state's active functions. Checking child tree
 * nodes adds column items to SelectedColumns, and InitializeGrid puts the name column first before
 * BuildGridColumns adds the chosen ones. FillGrid gathers states from the current hierarchy
 * selection and from the selected design objects, removes duplicates, filters each one with
 * RowIsNotFiltered and builds one value array per row. UpdateObject writes edited names and
 * function lists back to the state and flags the design for update, while UpdateCell copies the
 * typed text into the row.
 */
using System.Collections.Generic;
using System.Linq;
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

public class ObjectStatesViewSettings : AbstractViewSettings
{
    public override GridContentsType ContentsType => GridContentsType.ObjectStates;

    /// <summary>
    /// Optional columns offered under the "Object State Details" node; the case labels in FillGrid
    /// and RowIsNotFiltered use the same names, and only "Active Functions" is given a color.
    /// </summary>
    private static readonly GridContextItem[] _objectStateDetails;
    public static GridContextItem[] ObjectStateDetails => _objectStateDetails;

    static ObjectStatesViewSettings()
    {
        SKColor functionColor = EVRALIX.Draw.Colors.AliceBlue.ToSKColor();

        _objectStateDetails =
        [
            new("Object", GridDataType.String, ContextItemType.ItemDetails, true),
            new("Object Context", GridDataType.String, ContextItemType.ItemDetails, true),
            new("Active Functions", GridDataType.String, ContextItemType.ItemDetails, true, functionColor)
        ];
    }

    public ObjectStatesViewSettings() : base()
    {
    }

    public override void InitializeGrid(Avalonia.Controls.DataGrid gridView)
    {
        GridContextItem item = new("State Name", GridDataType.String, ContextItemType.ItemDetails, false, EVRALIX.Draw.Colors.AliceBlue.ToSKColor())
        {
            MinimumColumnWidth = 200
        };

        // Read-only in the grid and sized to its content, but no narrower than 200.
        DataGridTextColumn nameColumn = new()
        {
            Header = "State Name",
            IsReadOnly = true,
            MinWidth = 200,
            Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
            Tag = item,
            Binding = new Binding("Values[0]") { Mode = BindingMode.TwoWay },
        };

        gridView.Columns.Add(nameColumn);

        // FillGrid reads the header of grid column j + 1 for the j-th selected column, which
        // counts on this name column being first.
        BuildGridColumns(gridView);
    }

    /// <summary>
    /// Adds the single root node with the three state detail items as children, only when a design
    /// is loaded.
    /// </summary>
    public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
    {
        if (diagnostic?.Design == null) return;

        GridViewTreeNode n = new() { Name = "Object State Details" };
        rootList.Add(n);

        UpdateNode(n, _objectStateDetails);
    }

    /// <summary>
    /// The parent node only syncs its children; any other node adds its column item to
    /// SelectedColumns when checked and removes it when unchecked.
    /// </summary>
    public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
    {
        if (diagnostic == null) return;
        if (diagnostic?.Design == null) return;
        if (node == null) return;

        if (node.Name == "Object State Details")
        {
            AddRemoveChildren(node, ObjectStateDetails);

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

    public override void FillGrid(Avalonia.Controls.DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, string filter)
    {
        if (diagnostic == null) return;
        ProjectData? design = diagnostic?.Design;
        if (design == null) return;

        // A null filter column does not stop the fill here; RowIsNotFiltered then keeps every
        // state.
        PreFill(gridView, out int selectedIndex, out GridContextItem? firstNonFilteredOutItem);

        List<ObjectState> list = new List<ObjectState>();

        // From a hierarchy selection, a state is taken when its item's HierID equals the hierarchy
        // object's ParentID; states whose Item_ID finds no item are skipped.
        if (selectedObjects.HierDataIsSelected && selectedObjects.CurrentHierDataObject != null)
        {
            int hierID = selectedObjects.CurrentHierDataObject.ParentID;

            foreach (ObjectState os in design.ObjectStates)
            {
                Item? item = design.Items.Find(os.Item_ID);

                if (item == null) continue;
                if (item.HierID != hierID) continue;

                if (list.Contains(os)) continue;

                list.Add(os);
            }
        }

        // From selected objects, an Item takes all its states, while an ItemObject takes its
        // parent item's states whose Object_ID is 0 (item-wide) or equals the object's ID. For
        // object 7, states with Object_ID 0 and 7 are listed but one with 5 is not. Objects that
        // are not IItemObject, or whose item resolves to null, add nothing.
        foreach (DesignObject selectedObject in selectedObjects.Objects)
        {
            if (selectedObject is not IItemObject designObject) continue;

            Item? item = designObject as Item;
            ItemObject? itemObject = designObject as ItemObject;

            if (itemObject != null) item = itemObject.ParentItem;

            if (item == null) continue;

            foreach (ObjectState os in design.ObjectStates)
            {
                if (os.Item_ID != item.ID) continue;
                if (itemObject != null && os.Object_ID != 0 && os.Object_ID != itemObject.ID) continue;

                // Keeps each state once when both the hierarchy and the object selection reach it;
                // Contains scans the list, so the cost grows with the square of its length.
                if (list.Contains(os)) continue;

                list.Add(os);
            }
        }

        int count = list.Count;
        int selectedColumnsCount = SelectedColumns.Count;

        List<object[]> values = new List<object[]>(count);
        List<object> filteredList = new List<object>(count);

        for (int i = 0; i < count; ++i)
        {
            ObjectState state = list[i];

            if (!RowIsNotFiltered(state, filter, firstNonFilteredOutItem, diagnostic)) continue;

            filteredList.Add(state);

            // Slot 0 holds the state, slot 1 its name, and slot j + 2 the value chosen by the
            // header of grid column j + 1; a header matching no case leaves its slot null.
            object[] objectValues = new object[SelectedColumns.Count + 2];
            objectValues[0] = state;
            objectValues[1] = state.Name;

            for (int j = 0; j < selectedColumnsCount; ++j)
            {
                string header = gridView.Columns[j + 1].Header?.ToString() ?? string.Empty;
                switch (header)
                {
                    // Uses the object's name when Object_ID is set and the object exists,
                    // otherwise the item's name, and "<Unknown Object>" when the item itself is
                    // missing; RowIsNotFiltered repeats this choice.
                    case "Object":
                        {
                            Item? item = design.Items.Find(state.Item_ID);
                            if (item != null)
                            {
                                if (state.Object_ID != 0)
                                {
                                    ItemObject? io = item.Objects.Find(state.Object_ID);
                                    objectValues[j + 2] = io == null ? item.Name : io.Name;
                                }
                                else
                                    objectValues[j + 2] = item.Name;
                            }
                            else
                                objectValues[j + 2] = "<Unknown Object>";

                            break;
                        }

                    // Same fallbacks for the context text, except that a missing item gives an
                    // empty string.
                    case "Object Context":
                        {
                            Item? item = design.Items.Find(state.Item_ID);
                            if (item != null)
                            {
                                if (state.Object_ID != 0)
                                {
                                    ItemObject? io = item.Objects.Find(state.Object_ID);
                                    objectValues[j + 2] = io?.GetContext() ?? item.GetContext();
                                }
                                else
                                    objectValues[j + 2] = item.GetContext();
                            }
                            else
                                objectValues[j + 2] = string.Empty;

                            break;
                        }

                    // Joins the names of found functions with ", " and skips unknown IDs; IDs 3
                    // and 9, where only 3 ("Run") is found, give "Run".
                    case "Active Functions":
                        {
                            StringBuilder builder = new StringBuilder();
                            foreach (int fid in state.FunctionIDs)
                            {
                                Function? func = design.Functions.Find(fid);
                                if (func != null)
                                {
                                    if (builder.Length > 0) builder.Append(", ");

                                    builder.Append(func.Name);
                                }
                            }
                            objectValues[j + 2] = builder.ToString();
                            break;
                        }
                }
            }

            values.Add(objectValues);
        }

        PostFillAndSelect(gridView, values, filteredList, firstNonFilteredOutItem, selectedIndex, null);
    }

    /// <summary>
    /// Keeps a row (true) when the design, column item or filter is missing or the row is not an
    /// ObjectState; otherwise the filter is tested as a case-insensitive substring of the column
    /// named by item.
    /// </summary>
    public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
    {
        if (diagnostic == null) return true;

        ProjectData? design = diagnostic.Design;
        if (design == null) return true;

        if (item == null) return true;
        if (string.IsNullOrWhiteSpace(filter)) return true;

        string lowerFilter = filter.ToLower();
        string columnName = item.ColumnName;

        if (rowobject is not ObjectState state) return true;

        switch (columnName)
        {
            case "State Name":
                return state.Name.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);

            // A missing item is matched against the lower-case placeholder, so filter "unknown"
            // keeps rows that show "<Unknown Object>".
            case "Object":
                {
                    Item? designItem = design.Items.Find(state.Item_ID);
                    if (designItem != null)
                    {
                        if (state.Object_ID != 0)
                        {
                            ItemObject? io = designItem.Objects.Find(state.Object_ID);
                            return (io == null ? designItem.Name : io.Name).ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                        }
                        else
                            return designItem.Name.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                    }
                    else
                        return "<unknown object>".Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                }

            case "Object Context":
                {
                    Item? designItem = design.Items.Find(state.Item_ID);
                    if (designItem != null)
                    {
                        if (state.Object_ID != 0)
                        {
                            ItemObject? io = designItem.Objects.Find(state.Object_ID);
                            if (io != null) return io.GetContext().ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                        }
                        return designItem.GetContext().ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                    }

                    // A state whose item is missing falls through to the final false and is
                    // hidden.
                    break;
                }

            // Each found function name is tested on its own, not the joined cell text, so a filter
            // such as "run, st" that spans two names matches nothing; a state with no matching
            // function is hidden.
            case "Active Functions":
                {
                    foreach (int fid in state.FunctionIDs)
                    {
                        Function? func = design.Functions.Find(fid);
                        if (func != null)
                        {
                            if (func.Name.Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase)) return true;
                        }
                    }
                    break;
                }

            // Columns without a case never hide a row.
            default: return true;

        }

        return false;
    }

    /// <summary>
    /// Handles edits of the name and active-functions columns; other columns and non-string values
    /// change nothing.
    /// </summary>
    public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
    {
        if (diagnostic == null) return;

        ProjectData? design = diagnostic?.Design;
        if (design == null) return;
        if (contextItem == null) return;

        if (selectedObject is not ObjectState state) return;

        string columnName = contextItem.ColumnName;

        if (columnName.Equals("State Name"))
        {
            if (value is string newName)
            {
                state.Name = newName;
                if (design != null) design.UpdateRequired = true;
            }
        }
        else if (columnName.Equals("Active Functions"))
        {
            if (design != null)
            {
                if (value is string newFuncs)
                {
                    // The list is cleared first and rebuilt from the text, so blank text removes
                    // all functions and still marks the design for update.
                    state.FunctionIDs.Clear();
                    if (!string.IsNullOrWhiteSpace(newFuncs))
                    {
                        // Each comma-separated, trimmed name is matched case-sensitively against
                        // design.Functions, taking the first function with that name; unknown
                        // names are dropped and repeats are added once. "Run, Stop,,Run, Foo"
                        // yields the IDs of Run and Stop.
                        string[] parts = newFuncs.Split([','], StringSplitOptions.RemoveEmptyEntries);

                        foreach (string s in parts)
                        {
                            string funcName = s.Trim();

                            foreach (Function func in design.Functions)
                            {
                                if (func.Name.Equals(funcName))
                                {
                                    if (state.FunctionIDs.Contains(func.ID)) break;
                                    state.FunctionIDs.Add(func.ID);
                                    break;
                                }
                            }
                        }
                    }
                    design.UpdateRequired = true;
                }
            }
        }
    }

    /// <summary>
    /// Writes the edited text into the row under the column's name exactly as typed, so the "Active
    /// Functions" cell keeps names that UpdateObject dropped or merged.
    /// </summary>
    public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
    {
        if (diagnostic?.Design == null) return;
        if (contextItem == null) return;

        string columnName = contextItem.ColumnName;

        if (columnName.Equals("State Name"))
        {
            if (value is string newName)
            {
                dynamicRow.UpdateValue(columnName, newName);
            }
        }
        else if (columnName.Equals("Active Functions"))
        {
            if (value is string newFuncs)
            {
                dynamicRow.UpdateValue(columnName, newFuncs);
            }
        }
    }
}
