/*
 * Drives a grid that lists the selected view-details objects, one row each. The name sits in a
 * fixed first column, and optional columns cover naming, category, display and filter settings,
 * plus the assembly, page and view type of the underlying view. Two group nodes in a
 * column-chooser tree offer those columns; checking a leaf adds its column definition to
 * SelectedColumns, which FillGrid walks in step with the grid's columns to build each row array.
 * RowIsNotFiltered keeps or drops a row by matching the filter text against the column chosen in
 * PreFill. UpdateCell refreshes the displayed row values, while UpdateObject writes edited values
 * back to the ViewDetails or moves it to another category.
 */
using Avalonia.Controls;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Project.Design;
using System;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Draw;
using EVRALIX.Project;
using EVRALIX.Project.Views;
using EVRALIX.Workbench;
using Avalonia.Data;
using SkiaSharp;

namespace EVRALIX.Controls.GridView.ViewSettings
{
    public class ViewDetailsViewSettings : AbstractViewSettings
    {
        /// <summary>
        /// Columns offered under the "View Details" tree node. The array is static, so every
        /// instance shares it, including the Category choices rebuilt in TreeControlAfterCheck.
        /// </summary>
        private static readonly GridContextItem[] _viewDetailsDetails;
        /// <summary>
        /// Columns offered under the "View Type Details" tree node: the assembly, page and view
        /// type of the view the details belong to.
        /// </summary>
        private static readonly GridContextItem[] _viewDetailsViewDetails;

        static ViewDetailsViewSettings()
        {
            SKColor cyan = Colors.Cyan.ToSKColor();
            // Category starts with no combo choices, because its list comes from the diagnostic's
            // view categories, which are only available once TreeControlAfterCheck runs.
            GridContextItem categoryContextItem = new GridContextItem("Category", GridDataType.Enum, ContextItemType.ItemDetails, false, cyan)
            {
                IsSelection = true,
            };
            _viewDetailsDetails = new GridContextItem[]
            {
                new GridContextItem("Name",GridDataType.String, ContextItemType.ItemDetails, false)
                ,new GridContextItem("Default Name", GridDataType.Boolean, ContextItemType.ItemDetails, false, Colors.Lavender.ToSKColor()
                    , new ComboBoxGridItem[]
                    {
                        new ComboBoxGridItem("True", true, Colors.Lavender.ToSKColor())
                        , new ComboBoxGridItem("False", false, Colors.PaleVioletRed.ToSKColor())
                    }, typeof(bool)
                )
                , categoryContextItem
                , new GridContextItem("Display Type", GridDataType.Enum, ContextItemType.ItemDetails, false, cyan
                    , new ComboBoxGridItem []
                    {
                        new ComboBoxGridItem("Default", ViewDisplayType.Default, cyan)
                        , new ComboBoxGridItem("Hidden", ViewDisplayType.Hidden, cyan)
                        , new ComboBoxGridItem("Visible", ViewDisplayType.Visible, cyan)
                        , new ComboBoxGridItem("With Suspects", ViewDisplayType.WithSuspects, cyan)
                    },
                    typeof(ViewDisplayType)
                )
                , new GridContextItem("Include In Filter", GridDataType.Boolean, ContextItemType.ItemDetails, false, Colors.Lavender.ToSKColor()
                    , new ComboBoxGridItem[]
                    {
                        new ComboBoxGridItem("True", true, Colors.Lavender.ToSKColor())
                        , new ComboBoxGridItem("False", false, Colors.PaleVioletRed.ToSKColor())
                    }, typeof(bool)
                )
            };

            SKColor white = new SKColor(245, 245, 245);
            // View Type has an empty combo list and formats its value through
            // ProjectViewTypeToString, which RowIsNotFiltered calls to turn the enum into text for
            // matching.
            GridContextItem viewTypeCI = new GridContextItem("View Type", GridDataType.ViewType, ContextItemType.ItemDetails, true, white
                , Array.Empty<ComboBoxGridItem>(), typeof(ProjectViewType))
            {
                ValueToString = ProjectViewTypeToString,
            };
            _viewDetailsViewDetails = new GridContextItem[]
            {
                new GridContextItem("Assembly", GridDataType.String, ContextItemType.ItemDetails, true,white)
                , new GridContextItem("Page", GridDataType.String, ContextItemType.ItemDetails, true,white)
                , viewTypeCI
            };
        }

        public static GridContextItem[] ViewDetailsDetails => _viewDetailsDetails;
        public static GridContextItem[] ViewDetailsViewDetails => _viewDetailsViewDetails;

        /// <summary>
        /// Gives a ProjectViewType its enum name, any other value its ToString text, and null an
        /// empty string, so this formatter never returns null.
        /// </summary>
        private static string ProjectViewTypeToString(object value)
        {
            return  value is ProjectViewType type ? type.ToString() : value?.ToString() ?? string.Empty;
        }

        #region View Settings Overrides
        public override GridContentsType ContentsType => GridContentsType.ViewDetails;

        /// <summary>
        /// Builds the column-chooser tree from two group nodes, each filled by UpdateNode with its
        /// static column list; nothing is added without a diagnostic.
        /// </summary>
        public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic
            , SelectedObjectGridContextTypeCollection contentTypes)
        {
            if (diagnostic == null) return;
            GridViewTreeNode detailsNode = new GridViewTreeNode()
            {
                Name = "View Details",
            };
            rootList.Add(detailsNode);
            UpdateNode(detailsNode, _viewDetailsDetails);

            GridViewTreeNode viewTypeDetailsNode = new GridViewTreeNode()
            {
                Name = "View Type Details",
            };
            rootList.Add(viewTypeDetailsNode);
            UpdateNode(viewTypeDetailsNode, _viewDetailsViewDetails);
        }

        /// <summary>
        /// Handles a check change in the column-chooser tree. Group nodes are recognised by name
        /// and rebuild their children through AddRemoveChildren; any other node is a column leaf
        /// whose item is added to or removed from SelectedColumns to match its check state.
        /// </summary>
        public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) return;
            if(diagnostic.Design == null) return;
            if (node != null)
            {
                switch(node.Name)
                {
                    case "View Details":
                        // Before the group's children are rebuilt, the Category choices are
                        // replaced with one entry per current view category, so categories added
                        // or removed since the last check are reflected.
                        foreach(GridContextItem detailsItem in _viewDetailsDetails)
                        {
                            if(detailsItem.ColumnName.Equals("Category"))
                            {
                                detailsItem.ComboBoxItems.Clear();
                                foreach(ViewCategory category in diagnostic.ViewCategories)
                                {
                                    // Each entry shows the category name and carries the
                                    // ViewCategory itself as its value; the colour is left at its
                                    // default.
                                    detailsItem.ComboBoxItems.Add(new ComboBoxGridItem(category.Name, category,default));
                                }
                            }
                        }
                        AddRemoveChildren(node, _viewDetailsDetails);
                        break;
                    case "View Type Details":
                        AddRemoveChildren(node, _viewDetailsViewDetails);
                        break;
                    default:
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
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the fixed view-name column before BuildGridColumns runs. FillGrid relies on this
        /// order, because it reads the optional headers starting at grid column 1. The column's tag
        /// holds the "View Name" item whose column name the filter and update methods switch on.
        /// </summary>
        public override void InitializeGrid(DataGrid gridView)
        {
            GridContextItem nameContextItem = new GridContextItem("View Name", GridDataType.String, ContextItemType.ItemDetails, false
                                        , Colors.Cyan.ToSKColor())
                                            { MinimumColumnWidth = 200, };
            DataGridTextColumn nameColumn = new DataGridTextColumn()
            {
                Header = "View Name",
                IsReadOnly = true,
                MinWidth = 200,
                Tag = nameContextItem,
                Binding = new Binding("Values[0]") { Mode = BindingMode.TwoWay },
            };
            gridView.Columns.Add(nameColumn);
            BuildGridColumns(gridView);
        }

        /// <summary>
        /// Rebuilds the rows from the selected view details. PreFill supplies the selected row
        /// index and the column the filter applies to. With no such column, no diagnostic, no
        /// design or an empty selection, the method returns before PostFillAndSelect.
        /// </summary>
        public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, string filter)
        {
            if(diagnostic == null) return;
            ProjectData? design = diagnostic.Design;
            if (design == null) return;

            PreFill(gridView, out int selectedIndex, out GridContextItem? contextItem);
            if(contextItem == null) return;

            SelectedViewDetailsCollection selectedViewDetails = selectedObjects.ViewDetails;
            int count = selectedViewDetails.Count;
            if (count <= 0) return;
            int selectedColCount = SelectedColumns.Count;

            // Rows and their source objects go into two parallel lists, one entry each per row
            // that passes the filter.
            List<object[]> rows = new List<object[]>(count);
            List<object> dataObjects = new List<object>(count);

            for (int i = 0; i < count; i++)
            {
                ViewDetails viewDetails = selectedViewDetails[i];
                if (RowIsNotFiltered(viewDetails, filter, contextItem, diagnostic))
                {
                    dataObjects.Add(viewDetails);
                    // Slot 0 holds the ViewDetails, slot 1 its name, and slot j + 2 the value of
                    // the j-th selected column. For example, with Category and Page selected the
                    // array has four slots: object, name, category, page.
                    object[] row = new object[SelectedColumns.Count + 2];
                    row[0] = viewDetails;
                    row[1] = viewDetails.Name;
                    for (int j = 0; j < selectedColCount; j++)
                    {
                        // Grid column 0 is the name column, so the j-th selected column's header
                        // is read from grid column j + 1; a header with no case here leaves its
                        // slot null.
                        string header = gridView.Columns[j + 1].Header?.ToString() ?? "";
                        switch (header)
                        {
                            case "Default Name":
                                row[j + 2] = viewDetails.DefaultName;
                                break;
                            case "Category":
                                // Stores the ViewCategory object itself, or null when no category
                                // is found for these details.
                                ViewCategory? category = diagnostic.ViewCategories.FindCategoryForDetails(viewDetails);
                                row[j + 2] = category;
                                break;
                            case "Display Type":
                                row[j + 2] = viewDetails.DisplayType;
                                break;
                            case "Include In Filter":
                                row[j + 2] = viewDetails.IncludeInFilter;
                                break;
                            case "Assembly":
                                // Stores the HierData found by HierID, which may be null.
                                HierData? hierData = design.FindHierDataByID(viewDetails.HierID);
                                row[j + 2] = hierData;
                                break;
                            case "Page":
                                row[j + 2] = viewDetails.Page;
                                break;
                            case "View Type":
                                // Null when the details have no view.
                                row[j + 2] = viewDetails.View?.ViewType;
                                break;
                        }
                    }
                    rows.Add(row);
                }
            }
            PostFillAndSelect(gridView, rows, dataObjects, contextItem, selectedIndex);
        }

        /// <summary>
        /// Returns true to keep a row. A row is kept when there is no diagnostic, no column, a
        /// blank filter, or an object that is not a ViewDetails. Otherwise the lower-cased filter
        /// is matched case-insensitively against the text of the single column named by item. For
        /// example, the filter "TR" becomes "tr" and matches a DefaultName of true, whose text is
        /// "true".
        /// </summary>
        public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) return true;
            if (item == null) return true;
            if (string.IsNullOrWhiteSpace(filter)) return true;
            string searchEx = filter.ToLower();
            string columnName = item.ColumnName;
            if (!(rowobject is ViewDetails vDetails)) return true;

            switch (columnName)
            {
                case "View Name":
                    return vDetails.Name.ToLower().Contains(searchEx, StringComparison.CurrentCultureIgnoreCase);
                case "Default Name":
                    return vDetails.DefaultName.ToString().ToLower().Contains(searchEx, StringComparison.CurrentCultureIgnoreCase);
                case "Category":
                    if (diagnostic == null) break;
                    // A category lookup that finds nothing keeps the row rather than hiding it.
                    ViewCategory? category = diagnostic.ViewCategories.FindCategoryForDetails(vDetails);
                    return category == null ? true : category.Name.ToLower().Contains(searchEx, StringComparison.CurrentCultureIgnoreCase);
                case "Display Type":
                    // Without a formatter the switch breaks out and the row is kept.
                    if (item.ValueToString == null) break;
                    string? viewDisplayString = item.ValueToString(vDetails.DisplayType);
                    return viewDisplayString == null ? true : viewDisplayString.ToLower().Contains(searchEx, StringComparison.CurrentCultureIgnoreCase);
                case "Include In Filter":
                    return vDetails.IncludeInFilter.ToString().ToLower().Contains(searchEx, StringComparison.CurrentCultureIgnoreCase);
                case "Assembly":
                    if (diagnostic == null || diagnostic.Design == null) break;
                    HierData? hierData = diagnostic.Design.FindHierDataByID(vDetails.HierID);
                    // The assembly name is compared without lower-casing; the comparison already
                    // ignores case.
                    return hierData == null ? true : hierData.Name.Contains(searchEx, StringComparison.CurrentCultureIgnoreCase);
                case "Page":
                    return vDetails.Page.ToString().ToLower().Contains(searchEx, StringComparison.CurrentCultureIgnoreCase);
                case "View Type":
                    if (item.ValueToString == null) break;
                    // Details without a view cannot be matched on type, so they stay visible.
                    if (vDetails.View == null) break;
                    string? viewTypeString = item.ValueToString(vDetails.View.ViewType);
                    return viewTypeString == null ? true : viewTypeString.ToLower().Contains(searchEx, StringComparison.CurrentCultureIgnoreCase);

            }
            // Columns with no case here, and cases that broke out early, keep the row.
            return true;
        }

        /// <summary>
        /// Writes an edited value back to the ViewDetails. Values of the wrong type and unparseable
        /// strings change nothing.
        /// </summary>
        public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) return;
            if (diagnostic.Design == null) return;
            if (contextItem == null) return;
            if (!(selectedObject is ViewDetails vDetails)) return;
            string columnName = contextItem.ColumnName;
            if (columnName.Equals("View Name"))
            {
                // A typed name is no longer the default one, so DefaultName is cleared together
                // with the new name.
                if (value is string st)
                {
                    vDetails.Name = st;
                    vDetails.DefaultName = false;
                    return;
                }
            }
            else if (columnName.Equals("Default Name"))
            {
                if (value is bool bl)
                {
                    vDetails.DefaultName = bl;
                    return;
                }
                else if (value is string stb)
                {
                    // bool.TryParse accepts text such as "True" or "false" in any case; other text
                    // changes nothing.
                    if (bool.TryParse(stb, out bool bl2))
                    {
                        vDetails.DefaultName = bl2;
                        return;
                    }
                }
            }
            else if (columnName.Equals("Include In Filter"))
            {
                if (value is bool bl)
                {
                    vDetails.IncludeInFilter = bl;
                    return;
                }
                else if (value is string stb)
                {
                    if (bool.TryParse(stb, out bool bl2))
                    {
                        vDetails.IncludeInFilter = bl2;
                        return;
                    }
                }
            }
            else if (columnName.Equals("Category"))
            {
                if (value is ViewCategory category)
                {
                    // The move goes through the diagnostic, which is also where FillGrid looks up
                    // the category that holds the details.
                    diagnostic.MoveViewDetailsToNewCategory(vDetails, category);
                }
            }
        }
        /// <summary>
        /// Refreshes the displayed row after an edit. It mostly writes to the DynamicRow, but a
        /// name edit also clears DefaultName on the model, and a category given as an ID string
        /// moves the model itself.
        /// </summary>
        public override void UpdateCell(DynamicRow dynamicRow, object selectedObject
            , GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) return;
            if (diagnostic.Design == null) return;
            if (contextItem == null) return;
            if (!(selectedObject is ViewDetails viewDetails)) return;
            string columnName = contextItem.ColumnName;
            if (columnName.Equals("View Name"))
            {
                if (value is string st)
                {
                    dynamicRow.UpdateValue(columnName, st);
                    viewDetails.DefaultName = false;
                    // If the Default Name column is shown, its cell is set to false to match the
                    // cleared flag.
                    int selectedColCount = SelectedColumns.Count;
                    for (int i = 0; i < selectedColCount; i++)
                    {
                        if (SelectedColumns[i].ColumnName.Equals("Default Name"))
                        {
                            dynamicRow.UpdateValue("Default Name", false);
                            return;
                        }
                    }
                    return;
                }
            }
            else if (columnName.Equals("Default Name"))
            {
                if (value is bool bl)
                {
                    dynamicRow.UpdateValue(columnName, bl);
                    return;
                }
                else if (value is string stb)
                {
                    if (bool.TryParse(stb, out bool bl2))
                    {
                        dynamicRow.UpdateValue(columnName, bl2);
                        return;
                    }
                }
            }
            else if (columnName.Equals("Include In Filter"))
            {
                if (value is bool bl)
                {
                    dynamicRow.UpdateValue(columnName, bl);
                    return;
                }
                else if (value is string stb)
                {
                    if (bool.TryParse(stb, out bool bl2))
                    {
                        dynamicRow.UpdateValue(columnName, bl2);
                        return;
                    }
                }
            }
            else if (columnName.Equals("Category"))
            {
                if (value is ViewCategory category)
                {
                    dynamicRow.UpdateValue(columnName, category);
                    return;
                }
                else if (value is string stb)
                {
                    // The string is read as a category ID. An ID that is not numeric or not found
                    // changes nothing, and a found category is applied to the model, not the cell.
                    if (int.TryParse(stb, out int id))
                    {
                        ViewCategory? category2 = diagnostic.ViewCategories.Find(id);
                        if (category2 != null)
                        {
                            diagnostic.MoveViewDetailsToNewCategory(viewDetails, category2);
                        }
                    }
                }
            }
        }

        #endregion View Settings Overrides
    }
}
