/*
 * Drives a grid that lists the selected panel layouts, one row each, with the layout name in a
 * fixed, editable first column and an optional Layout Type column. Checking the single group node
 * in the column-chooser tree rebuilds its children, and checking the Layout Type leaf adds that
 * column to or removes it from SelectedColumns. FillGrid builds a row array for each layout that
 * passes RowIsNotFiltered. UpdateCell applies edits to the row and UpdateObject applies them to
 * the ViewPanelLayout; both turn layout-type strings into PanelLayoutType through
 * PanelLayoutTypeClass.ParseDisplayString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Project.Design;
using Avalonia.Controls;
using EVRALIX.Project.Scripting;
using EVRALIX.Workbench;
using Avalonia.Data;
using EVRALIX.Draw;

namespace EVRALIX.Controls.GridView.ViewSettings
{
    public class ViewPanelLayoutViewSettings : AbstractViewSettings
    {
        /// <summary>
        /// The only optional column list; being static, it is shared by all instances.
        /// </summary>
        private static readonly GridContextItem[] _viewPanelDetails;

        static ViewPanelLayoutViewSettings()
        {
            var cyan = Colors.Cyan.ToSKColor();
            // Each Layout Type combo entry pairs the text shown to the user with its
            // PanelLayoutType value.
            _viewPanelDetails = new GridContextItem[]
            {
                new GridContextItem("Layout Type", GridDataType.Enum, ContextItemType.ItemDetails, false, cyan, new ComboBoxGridItem[]
                {
                    new ComboBoxGridItem("Single Panel", PanelLayoutType.SinglePanel)
                    ,new ComboBoxGridItem("2 Panel Horizontal", PanelLayoutType.Layout_2PH)
                    ,new ComboBoxGridItem("2 Panel Vertical", PanelLayoutType.Layout_2PV)
                    ,new ComboBoxGridItem("3 Panel Horizontal", PanelLayoutType.Layout_3PH)
                    ,new ComboBoxGridItem("3 Panel Vertical", PanelLayoutType.Layout_3PV)
                    ,new ComboBoxGridItem("4 Panel Layout", PanelLayoutType.Layout_4PL)
                    ,new ComboBoxGridItem("5 Panel 2 Vertical 3 Vertical", PanelLayoutType.Layout_5P2V3V)
                    ,new ComboBoxGridItem("5 Panel 3 Vertical 2 Vertical", PanelLayoutType.Layout_5P3V2V)
                    ,new ComboBoxGridItem("5 Panel 2 Horizontal 3 Horizontal", PanelLayoutType.Layout_5P2H3H)
                    ,new ComboBoxGridItem("5 Panel 3 Horizontal 2 Horizontal", PanelLayoutType.Layout_5P3H2H)
                    ,new ComboBoxGridItem("6 Panel Horizontal", PanelLayoutType.Layout_6PH)
                    ,new ComboBoxGridItem("6 Panel Vertical", PanelLayoutType.Layout_6PV)
                }, typeof(PanelLayoutType)),
            };
            // Gives the Layout Type column the same 200 minimum width as the name column built in
            // InitializeGrid.
            _viewPanelDetails[0].MinimumColumnWidth = 200;
        }

        public static GridContextItem[] ViewPanelDetails => _viewPanelDetails;

        #region View Settings Overrides

        public override GridContentsType ContentsType => GridContentsType.ViewPanelLayouts;

        /// <summary>
        /// Adds one group node holding the Layout Type column; nothing is added without a
        /// diagnostic and a design.
        /// </summary>
        public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
        {
            if (diagnostic == null) return;
            if (diagnostic.Design == null) return;
            GridViewTreeNode detailsNode = new GridViewTreeNode()
            {
                Name = "View Panel Layout Details",
            };
            rootList.Add(detailsNode);
            UpdateNode(detailsNode, _viewPanelDetails);
        }

        /// <summary>
        /// The group node, found by name, rebuilds its children through AddRemoveChildren and
        /// returns. Any other node is a column leaf that is added to or removed from
        /// SelectedColumns according to its check state.
        /// </summary>
        public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) return;
            if (diagnostic.Design == null) return;
            if (node != null)
            {
                if (node.Name == "View Panel Layout Details")
                {
                    AddRemoveChildren(node, _viewPanelDetails);
                    return;
                }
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

        /// <summary>
        /// Adds the fixed name column before BuildGridColumns runs, so FillGrid finds the optional
        /// headers from grid column 1 onward. Its tag's column name, "Screen Layout Name", is the
        /// one the filter and update methods switch on.
        /// </summary>
        public override void InitializeGrid(DataGrid gridView)
        {
            DataGridTextColumn nameColumn = new DataGridTextColumn()
            {
                Header = "Screen Layout Name",
                IsReadOnly = false,
                MinWidth = 200,
                Tag = new GridContextItem("Screen Layout Name", GridDataType.String, ContextItemType.ItemDetails, false, Colors.Cyan.ToSKColor())
                { MinimumColumnWidth = 200, },
                Binding = new Binding("Values[0]") { Mode = BindingMode.TwoWay },
            };

            gridView.Columns.Add(nameColumn);
            BuildGridColumns(gridView);
        }

        public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, string filter)
        {
            if (diagnostic == null) return;
            if (diagnostic.Design == null) return;

            // Returns early, skipping PostFillAndSelect, when PreFill gives no filter column or
            // the selection is empty.
            PreFill(gridView, out int selectedIndex, out GridContextItem? contextItem);
            if (contextItem == null) return;
            SelectedViewPanelLayoutCollection selLayoutCol = selectedObjects.ViewPanelLayouts;
            int count = selLayoutCol.Count;
            if (count <= 0) return;
            int selectedColCount = SelectedColumns.Count;

            List<object[]> rows = new List<object[]>(count);
            List<object> dataObjects = new List<object>(count);
            for (int i = 0; i < count; i++)
            {
                ViewPanelLayout layout = selLayoutCol[i];
                if (RowIsNotFiltered(layout, filter, contextItem, diagnostic))
                {
                    dataObjects.Add(layout);
                    // Slot 0 holds the layout, slot 1 its name, and slot j + 2 the j-th selected
                    // column. That column's header is read from grid column j + 1, since column 0
                    // is the name column; only "Layout Type" is filled.
                    object[] row = new object[SelectedColumns.Count + 2];
                    row[0] = layout;
                    row[1] = layout.Name;
                    for (int j = 0; j < selectedColCount; j++)
                    {
                        string header = gridView.Columns[j + 1].Header?.ToString() ?? string.Empty;
                        switch (header)
                        {
                            case "Layout Type":
                                row[j+2] = layout.LayoutType;
                                break;
                        }
                    }
                    rows.Add(row);
                }
            }
            PostFillAndSelect(gridView, rows, dataObjects, contextItem, selectedIndex);
        }

        /// <summary>
        /// Returns true to keep a row. A row is kept for a blank filter, a missing column, a
        /// non-layout object, an unlisted column, or a Layout Type column without a formatter.
        /// Otherwise the lower-cased filter is matched case-insensitively against the name or the
        /// formatted layout type.
        /// </summary>
        public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
        {
            if (string.IsNullOrWhiteSpace(filter) || item == null) return true;
            string searchEx = filter.ToLower();
            string column = item.ColumnName;
            if(!(rowobject is ViewPanelLayout layout)) return true;


            switch(column)
            {
                case "Screen Layout Name":
                    return layout.Name.Contains(searchEx, StringComparison.CurrentCultureIgnoreCase);
                case "Layout Type":
                    if (item.ValueToString != null)
                    {
                        string? layString = item.ValueToString(layout.LayoutType);
                        return layString == null ? true : layString.Contains(searchEx, StringComparison.CurrentCultureIgnoreCase);
                    }
                    break;

            }
            return true;
        }

        /// <summary>
        /// Writes an edited name or layout type to the ViewPanelLayout; values of other types are
        /// ignored. A layout type given as a string goes through
        /// PanelLayoutTypeClass.ParseDisplayString, while one given as the enum is assigned as it
        /// is.
        /// </summary>
        public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) return;
            if (diagnostic?.Design == null) return;
            if (!(selectedObject is ViewPanelLayout layout)) return;
            if (contextItem == null) return;
            string column = contextItem.ColumnName;
            if (column.Equals("Screen Layout Name"))
            {
                if (value is string layoutName)
                {
                    layout.Name = layoutName;
                    return;
                }
            }
            else if (column.Equals("Layout Type"))
            {
                if (value is string layoutTypeStr)
                {
                    layout.LayoutType = PanelLayoutTypeClass.ParseDisplayString(layoutTypeStr);
                    return;
                }
                else if (value is PanelLayoutType layoutType)
                {
                    layout.LayoutType = layoutType;
                }
            }
        }

        /// <summary>
        /// Updates the displayed row for the same two columns. A null name shows as an empty string
        /// and any other value as its ToString text. A layout-type string is parsed to the enum
        /// before it is stored in the row.
        /// </summary>
        public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) return;
            if (diagnostic?.Design == null) return;
            if (!(selectedObject is ViewPanelLayout layout)) return;
            if (contextItem == null) return;
            string column = contextItem.ColumnName;
            if (contextItem.ColumnName.Equals("Screen Layout Name"))
            {
                if (value == null)
                    dynamicRow.UpdateValue(column, string.Empty);
                else
                    dynamicRow.UpdateValue(column, value.ToString()!);
                return;
            }
            else if (contextItem.ColumnName.Equals("Layout Type"))
            {
                if (value is string layoutTypeStr)
                {
                    dynamicRow.UpdateValue(column, PanelLayoutTypeClass.ParseDisplayString(layoutTypeStr));
                    return;
                }
                else if (value is PanelLayoutType layoutType)
                {
                    dynamicRow.UpdateValue(column, layoutType);
                }
            }
        }

        #endregion View Settings Overrides
    }
}
