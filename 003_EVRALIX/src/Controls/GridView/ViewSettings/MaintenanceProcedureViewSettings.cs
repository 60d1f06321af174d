/*
 * Lists maintenance procedures from a diagnostic's design in a data grid, one row per procedure,
 * with columns chosen by the user. FillViewControlTree adds the column-choice node.
 * TreeControlAfterCheck turns checked tree nodes into entries in the shared SelectedColumns list.
 * InitializeGrid must run before FillGrid: it adds the fixed name column first, and FillGrid reads
 * each selected column's header by its position after that name column. FillGrid keeps only rows
 * that pass RowIsNotFiltered. Edited values are written to the row's display by UpdateCell and to
 * the procedure itself by UpdateObject.
 */
using Avalonia.Controls;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Types;
using EVRALIX.Workbench;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EVRALIX.Controls.GridView.ViewSettings
{
    public class MaintenanceProcedureViewSettings : AbstractViewSettings
    {
        /// <summary>
        /// Fixed set of detail columns offered under the "Fault Group Details" tree node. It is
        /// filled once by the static constructor and shared by every instance.
        /// </summary>
        private static readonly GridContextItem[] _faultGroupDetails;

        public override GridContentsType ContentsType => GridContentsType.MaintenanceProcedures;

        public static GridContextItem[] FaultGroupDetails => _faultGroupDetails;

        static MaintenanceProcedureViewSettings()
        {
            // FillGrid and RowIsNotFiltered match these column names as literal strings, so a
            // renamed entry here also needs its matching switch case renamed there.
            _faultGroupDetails = new GridContextItem[]
            {
                new GridContextItem("Description", GridDataType.String, ContextItemType.ItemDetails, true),
                new GridContextItem("Actions", GridDataType.String, ContextItemType.ItemDetails, true),
                new GridContextItem("Action Isolated Probability", GridDataType.String, ContextItemType.ItemDetails, true),
                new GridContextItem("Total Isolated Probability", GridDataType.Double, ContextItemType.ItemDetails, true)
            };
        }

        public MaintenanceProcedureViewSettings() : base() { }

        public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, EVRALIX.Collections.SelectedObjects.SelectedObjectGridContextTypeCollection contentTypes)
        {
            // Without a diagnostic and its design the tree is left untouched, so no column choices
            // are offered.
            if (diagnostic == null) { return; }
            if (diagnostic.Design == null) { return; }

            GridViewTreeNode item;

            item = new GridViewTreeNode() { Name = "Fault Group Details" };
            rootList.Add(item);
            // UpdateNode attaches the four detail items to the new node as its selectable
            // children.
            UpdateNode(item, _faultGroupDetails);
        }

        /// <summary>
        /// Reacts to a tree node being checked or unchecked. Group nodes rebuild their children,
        /// and any other node is treated as a single column to add to or remove from
        /// SelectedColumns.
        /// </summary>
        public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) { return; }

            ProjectData design = diagnostic.Design;
            if (design == null) { return; }

            if (node != null)
            {
                string nodeName = node.Name;
                switch (nodeName)
                {
                    case "Fault Group Details":
                        AddRemoveChildren(node, FaultGroupDetails);
                        break;

                    case "Fault Group Attributes":
                        // Only design attributes whose entity reports IsMaintenanceAttribute
                        // become child columns, so attributes of other entity kinds never appear
                        // for this grid.
                        List<ValueTemplate> faultGroupAttributesList = new List<ValueTemplate>();
                        foreach (ValueTemplate t in design.Attributes)
                        {
                            if (t.Entity.IsMaintenanceAttribute()) { faultGroupAttributesList.Add(t); }
                        }
                        AddAttributeChildren(node, faultGroupAttributesList, design);
                        break;

                    default:
                        // Leaf nodes carry their column item; a node without one (Item is null)
                        // changes nothing.
                        GridContextItem? item = node.Item;
                        if (item != null)
                        {
                            if (node.IsChecked) { SelectedColumns.Add(item); }
                            else { SelectedColumns.Remove(item); }
                        }
                        break;
                }
            }
        }

        public override void InitializeGrid(DataGrid gridView)
        {
            // The name column is built here rather than taken from SelectedColumns, so it is
            // always present and cannot be unchecked. Its context item travels in the column's
            // Tag.
            GridContextItem faultGroupNameItem = new GridContextItem("Fault Group Name", GridDataType.String, ContextItemType.ItemDetails, false, Colors.LightGray.ToSKColor())
            {
                MinimumColumnWidth = 200
            };

            DataGridTextColumn itemNameCol = new DataGridTextColumn()
            {
                Header = "Fault Group Name",
                IsReadOnly = true,
                MinWidth = 200,
                Tag = faultGroupNameItem,
                Binding = new Avalonia.Data.Binding("Values[0]") { Mode = Avalonia.Data.BindingMode.TwoWay }
            };

            // The name column must be added before BuildGridColumns so that it sits at index 0;
            // FillGrid relies on this and reads selected column iCol from gridView.Columns[iCol +
            // 1].
            gridView.Columns.Add(itemNameCol);

            // Build remaining columns
            BuildGridColumns(gridView);
        }

        public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, string filter)
        {
            if (diagnostic == null) { return; }

            ProjectData project = diagnostic.Design;
            if (project == null) { return; }

            // PreFill supplies the previously selected index and the column the filter applies to.
            // With no filter column nothing is filled.
            PreFill(gridView, out int selectedIndex, out GridContextItem? filteredContextItem);
            if (filteredContextItem == null) { return; }

            SelectedMaintenanceProcedureCollection mpCollection = selectedObjects.MaintenanceProcedures;

            int rowCount = mpCollection.Count;
            int selectedColCount = SelectedColumns.Count;

            // Both lists are sized for the worst case in which every procedure passes the filter.
            List<object[]> data = new List<object[]>(rowCount);
            List<object> validRows = new List<object>(rowCount);

            StringBuilder sb = new StringBuilder();

            for (int iRow = 0; iRow < rowCount; iRow++)
            {
                MaintenanceProcedure mp = mpCollection[iRow];
                if (mp != null && RowIsNotFiltered(mp, filter, filteredContextItem, diagnostic))
                {
                    validRows.Add(mp);

                    // Row layout: slot 0 holds the procedure object, slot 1 its name, and slot
                    // iCol + 2 the value for selected column iCol; the two extra slots explain the
                    // + 2.
                    object[] row = new object[SelectedColumns.Count + 2];
                    row[0] = mp;
                    row[1] = mp.Name;

                    List<MaintenanceAction> mpaList = mp.Actions.ToList();
                    // Actions are sorted once per row, highest isolated probability first, so the
                    // Actions and Action Isolated Probability cells list them in the same order
                    // and their lines match up.
                    mpaList.Sort(SortActionsByProbabilityDescending);

                    for (int iCol = 0; iCol < selectedColCount; iCol++)
                    {
                        // The switch runs on the grid header text rather than on columnName. The
                        // header order therefore has to match the SelectedColumns order, which
                        // holds when the columns were built from that list.
                        string headerName = (string)gridView.Columns[iCol + 1].Header;
                        string columnName = SelectedColumns[iCol].ColumnName;
                        switch (headerName)
                        {
                            case "Description":
                                row[iCol + 2] = mp.Description;
                                break;

                            case "Actions":
                                // The builder is shared across cells and rows, so it is cleared
                                // before each multi-line cell is built.
                                sb.Clear();
                                if (project != null)
                                {
                                    foreach (MaintenanceAction mpa in mpaList)
                                    {
                                        // Actions whose design item is not found in the project
                                        // are skipped, so this cell can have fewer lines than the
                                        // probability cell.
                                        EVRALIX.Project.Design.Item? item = project.Items.Find(mpa.DesignItem);
                                        if (item != null)
                                        {
                                            if (sb.Length > 0) { sb.Append("\r\n"); }
                                            sb.Append(item.GetContextName());
                                        }
                                    }
                                }
                                row[iCol + 2] = sb.ToString();
                                break;

                            case "Action Isolated Probability":
                                sb.Clear();
                                foreach (MaintenanceAction mpa in mpaList)
                                {
                                    if (sb.Length > 0) { sb.Append("\r\n"); }
                                    // Values below 0.000001 would show as 0.000000 in six-decimal
                                    // format, so they are shown as "< 0.000001" instead. For
                                    // example, probabilities 0.2, 0.05 and 0.0000004 give
                                    // "0.200000", "0.050000" and "< 0.000001" on separate lines.
                                    if (mpa.IsolatedFailProb < 0.000001) { sb.Append("< 0.000001"); }
                                    else { sb.Append($"{mpa.IsolatedFailProb:0.000000}"); }
                                }
                                row[iCol + 2] = sb.ToString();
                                break;

                            case "Total Isolated Probability":
                                // The sum covers every action, including those shown as "<
                                // 0.000001". With the probabilities above the total is 0.2500004,
                                // which is shown as "0.250000"; an empty action list gives 0.0 and
                                // so "< 0.000001".
                                double totalIsolatedProb = 0.0;
                                foreach (MaintenanceAction mpa in mpaList)
                                {
                                    totalIsolatedProb += mpa.IsolatedFailProb;
                                }

                                if (totalIsolatedProb < 0.000001) { row[iCol + 2] = "< 0.000001"; }
                                else { row[iCol + 2] = $"{totalIsolatedProb:0.000000}"; }
                                break;

                            default:
                                break;
                        }
                    }

                    data.Add(row);
                }
            }

            // PostFillAndSelect receives the rows together with the matching procedure list and
            // restores the earlier selection index.
            PostFillAndSelect(gridView, data, validRows, filteredContextItem, selectedIndex, null);
        }

        private int SortActionsByProbabilityDescending(MaintenanceAction a1, MaintenanceAction a2)
        {
            // The arguments are compared in reverse order to sort descending: with a1 = 0.2 and a2
            // = 0.05, 0.05.CompareTo(0.2) is -1, so a1 comes first.
            return a2.IsolatedFailProb.CompareTo(a1.IsolatedFailProb);
        }

        /// <summary>
        /// Returns true to keep a row. A missing diagnostic, design, column or filter, a blank
        /// filter, a row that is not a procedure, or a column without a case below all keep the
        /// row, so only known columns can hide rows.
        /// </summary>
        public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) { return true; }

            ProjectData design = diagnostic.Design;
            if (design == null) { return true; }

            if (item == null) { return true; }
            if (string.IsNullOrWhiteSpace(filter)) { return true; }

            string filterLowerCase = filter.ToLower();
            string columnName = item.ColumnName;

            StringBuilder sb = new StringBuilder();

            if (rowobject is not MaintenanceProcedure faultGroup) { return true; }

            List<MaintenanceAction> mpaList = faultGroup.Actions.ToList();
            mpaList.Sort(SortActionsByProbabilityDescending);

            switch (columnName)
            {
                case "Fault Group Name":
                    // The match ignores case, so "PUMP" matches a procedure named "Pump Check".
                    return faultGroup.Name.ToLower().Contains(filterLowerCase, StringComparison.CurrentCultureIgnoreCase);

                case "Actions":
                    sb.Clear();
                    if (design != null)
                    {
                        foreach (MaintenanceAction mpa in mpaList)
                        {
                            EVRALIX.Project.Design.Item? designItem = design.Items.Find(mpa.DesignItem);
                            if (designItem != null)
                            {
                                if (sb.Length > 0) { sb.Append("\r\n"); }
                                string contextName = designItem.GetContextName();
                                if (string.IsNullOrWhiteSpace(contextName))
                                {
                                    sb.Append(designItem.Name);
                                }
                                else
                                {
                                    // The searched text joins each design item's context name and
                                    // item name with "::", or uses the item name alone when the
                                    // context name is blank. A filter can therefore match the item
                                    // name even though the grid cell shows only the context name.
                                    sb.Append(contextName + "::" + designItem.Name);
                                }
                            }
                        }
                    }
                    return sb.ToString().Contains(filterLowerCase, StringComparison.CurrentCultureIgnoreCase);

                case "Action Isolated Probability":
                    sb.Clear();
                    // The actions are taken in collection order rather than sorted. Order makes no
                    // difference to a substring match, except where a match would cross a line
                    // break.
                    foreach (MaintenanceAction mpa in faultGroup.Actions)
                    {
                        if (sb.Length > 0) { sb.Append("\r\n"); }
                        if (mpa.IsolatedFailProb < 0.000001) { sb.Append("< 0.000001"); }
                        else { sb.Append($"{mpa.IsolatedFailProb:0.000000}"); }
                    }
                    return sb.ToString().ToLower().Contains(filterLowerCase, StringComparison.CurrentCultureIgnoreCase);

                case "Total Isolated Probability":
                    double totalIsolatedProb = 0.0;
                    foreach (MaintenanceAction mpa in mpaList)
                    {
                        totalIsolatedProb += mpa.IsolatedFailProb;
                    }

                    string altogetherProb;
                    if (totalIsolatedProb < 0.000001) { altogetherProb = "< 0.000001"; }
                    else { altogetherProb = $"{totalIsolatedProb:0.000000}"; }

                    // The filter is compared against the formatted text, not the number, so "0.25"
                    // matches a total shown as "0.250000", but "0.3" does not match 0.25.
                    return altogetherProb.ToLower().Contains(filterLowerCase, StringComparison.CurrentCultureIgnoreCase);

                default:
                    return true;
            }
        }


        /// <summary>
        /// Writes an edit into the procedure itself. Each detail change that is applied sets
        /// design.UpdateRequired, and values that are not strings are ignored.
        /// </summary>
        public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object? value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) { return; }
            ProjectData? design = diagnostic?.Design;
            if (design == null) { return; }

            if (contextItem == null) { return; }
            if (selectedObject is not MaintenanceProcedure mp) { return; }

            string columnName = contextItem.ColumnName;
            switch (contextItem.ItemType)
            {
                case ContextItemType.ItemDetails:
                    // Edits to the name go through only when the column is named "Test Name"; this
                    // method has no case for the grid's "Fault Group Name" column.
                    if (columnName.Equals("Test Name"))
                    {
                        if (value is not string s) { return; }
                        mp.Name = s;
                        design.UpdateRequired = true;
                    }
                    else if (columnName.Equals("Description"))
                    {
                        if (value is not string s) { return; }
                        mp.Description = s;
                        design.UpdateRequired = true;
                    }
                    break;

                case ContextItemType.Attribute:
                    // Attribute columns are passed to UpdateAttribute along with the procedure's
                    // attribute collection and the design.
                    if (mp != null) { UpdateAttribute(contextItem, mp.Attributes, value, design); }
                    break;
            }
        }


        /// <summary>
        /// Refreshes the displayed row value after an edit. The detail branch changes only the row,
        /// and the attribute branch also writes the attribute through UpdateAttribute.
        /// </summary>
        public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) { return; }
            ProjectData? design = diagnostic?.Design;
            if (design == null) { return; }

            if (contextItem == null) { return; }
            if (selectedObject is not MaintenanceProcedure mp) { return; }

            string columnName = contextItem.ColumnName;
            switch (contextItem.ItemType)
            {
                case ContextItemType.ItemDetails:
                    if (columnName.Equals("Fault Group Name"))
                    {
                        if (value is not string s) { return; }
                        dynamicRow.UpdateValue(columnName, s);
                    }
                    else if (columnName.Equals("Description"))
                    {
                        if (value is not string s) { return; }
                        dynamicRow.UpdateValue(columnName, s);
                    }
                    break;

                case ContextItemType.Attribute:
                    if (mp != null)
                    {
                        UpdateAttribute(contextItem, mp.Attributes, value, design);
                        // The attribute is looked up again after the update, so the cell shows the
                        // value actually stored, or null when the attribute has no value.
                        Attr? attribute = mp.Attributes.FindAttibuteByName(contextItem.ColumnName);
                        if (attribute != null) { dynamicRow.UpdateValue(columnName, attribute.Value?.AttrValue); }
                    }
                    break;
            }
        }
    }
}
