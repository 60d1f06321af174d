/*
 * Maps fault-group repair items onto a data grid: it defines the grid columns, builds the
 * column-picker tree, fills rows, filters them and writes edits back. A static constructor builds
 * two shared arrays of column descriptions, the details columns and the relationships columns, and
 * attaches display-string and cell-setter converters to the two enum columns. The tree methods
 * read those arrays to offer columns, and checking a leaf adds or removes it from the base class's
 * selected columns. FillGrid then walks the selected columns in the same order as the grid's
 * columns, which InitializeGrid sets up with a fixed name column first. UpdateObject writes an
 * edited value into the model object, while UpdateCell writes the same value into the row shown in
 * the grid.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Avalonia.Controls;
using Avalonia.Data;
using SkiaSharp;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Draw;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Types;
using EVRALIX.Utility;

namespace EVRALIX.Controls.GridView.ViewSettings
{
    /// <summary>
    /// Grid view settings for repair item fault groups; each grid row stands for one
    /// FaultGroupRepairItemHashList taken from the selection's RepairItemFaultGroups collection.
    /// </summary>
    public class RepairItemGroupViewSettings : AbstractViewSettings
    {
        /// <summary>
        /// Column descriptions for the group's own fields, built once in the static constructor and
        /// shared by every instance; tree building, checking and filling all look entries up by
        /// their column names.
        /// </summary>
        private static readonly GridContextItem[] _faultGroupsDetails;
        /// <summary>
        /// Column descriptions for the group's links to other data; built once like the details
        /// array.
        /// </summary>
        private static readonly GridContextItem[] _faultGroupRelationships;

        /// <summary>
        /// Identifies this settings class as the one for repair item fault groups.
        /// </summary>
        public override GridContentsType ContentsType
        {
            get
            {
                return GridContentsType.RepairItemFaultGroups;
            }
        }

        /// <summary>
        /// Exposes the shared details array itself, so a change made through it is seen by every
        /// instance.
        /// </summary>
        public static GridContextItem[] FaultGroupsDetails
        {
            get
            {
                return RepairItemGroupViewSettings._faultGroupsDetails;
            }
        }

        /// <summary>
        /// Exposes the shared relationships array itself, in the same way as the details array.
        /// </summary>
        public static GridContextItem[] FaultGroupRelationships
        {
            get
            {
                return RepairItemGroupViewSettings._faultGroupRelationships;
            }
        }

        /// <summary>
        /// Runs once before first use and fills both shared arrays; the converter hookups must come
        /// after the details array exists, because they search it by column name.
        /// </summary>
        static RepairItemGroupViewSettings()
        {
            // The two colours are taken once here and reused for several columns and combo entries
            // below.
            SKColor repairColor = Colors.Repair.ToSKColor(); 
            SKColor categoryColor = Colors.Category.ToSKColor(); 
            // Six details columns in this order: Default Name, Description, Button Text, Fault
            // Group Behavior, Maintenance Type and Screen Layout. Default Name offers True/False
            // choices, and each enum column lists its members with display text. Screen Layout is
            // created with no combo entries; FillGrid fills them from the current layouts.
            RepairItemGroupViewSettings._faultGroupsDetails = [new GridContextItem("Default Name", GridDataType.Boolean, ContextItemType.ItemDetails, false, categoryColor, new ComboBoxGridItem[] { new ComboBoxGridItem("True", true, categoryColor), new ComboBoxGridItem("False", false, Colors.Method.ToSKColor()) }, typeof(bool)), new GridContextItem("Description", GridDataType.String, ContextItemType.ItemDetails, false), new GridContextItem("Button Text", GridDataType.String, ContextItemType.ItemDetails, false), new GridContextItem("Fault Group Behavior", GridDataType.Enum, ContextItemType.ItemDetails, false, Colors.Category.ToSKColor(), new ComboBoxGridItem[] { new ComboBoxGridItem("Prompt And Retest", Project.Maintenance.FaultGroupBehavior.PromptAndRetest, Colors.UseToday.ToSKColor()), new ComboBoxGridItem("Retest Only", Project.Maintenance.FaultGroupBehavior.RetestOnly, Colors.Status.ToSKColor()) }, typeof(Project.Maintenance.FaultGroupBehavior)), new GridContextItem("Maintenance Type", GridDataType.Enum, ContextItemType.ItemDetails, false, Colors.Category.ToSKColor(), new ComboBoxGridItem[] { new ComboBoxGridItem("Replace", Project.Maintenance.MainType.Replace, repairColor), new ComboBoxGridItem("Repair", Project.Maintenance.MainType.Repair, repairColor), new ComboBoxGridItem("Inspect", Project.Maintenance.MainType.Inspect, repairColor), new ComboBoxGridItem("Adjust", Project.Maintenance.MainType.Adjust, repairColor) }, typeof(Project.Maintenance.MainType)), new GridContextItem("Screen Layout", GridDataType.Enum, ContextItemType.ItemDetails, false, repairColor)];
            // Gives the Fault Group Behavior column a converter from value to display text and a
            // setter that parses display text back into a cell, both defined below.
            SetValueToString(RepairItemGroupViewSettings._faultGroupsDetails, "Fault Group Behavior", new ToStringDelegate(FaultGroupBehaviorToDisplayString), new SetCellValueToString(SetFaultGroupBehaviorCells));
            // Does the same hookup for the Maintenance Type column with the MainType converters.
            SetValueToString(RepairItemGroupViewSettings._faultGroupsDetails, "Maintenance Type", new ToStringDelegate(MainTypeToDisplayString), new SetCellValueToString(SetMainTypeCells));
            // Two relationship columns; only Repair Items is built with true as its fourth
            // argument.
            RepairItemGroupViewSettings._faultGroupRelationships = [new GridContextItem("Repair Items", GridDataType.String, ContextItemType.ItemDetails, true), new GridContextItem("Messages", GridDataType.String, ContextItemType.ItemDetails, false)];
        }

        /// <summary>
        /// Turns a cell value into the text shown for it; anything that is not a
        /// FaultGroupBehavior, including null, shows "&lt;Unknown Value&gt;".
        /// </summary>
        private static string FaultGroupBehaviorToDisplayString(object value)
        {
            if (value is Project.Maintenance.FaultGroupBehavior faultGroupBehavior)
            {
                return faultGroupBehavior.ToDisplayValue();
            }
            return "<Unknown Value>";
        }

        /// <summary>
        /// Parses display text back into a FaultGroupBehavior and stores it in the row's cell; text
        /// that does not parse leaves the cell unchanged and reports nothing.
        /// </summary>
        private static void SetFaultGroupBehaviorCells(DynamicRow dynamicRow, string columnName, string value)
        {
            if (Project.Maintenance.FaultGroupBehaviorClass.TryParseDisplayString(value, out Project.Maintenance.FaultGroupBehavior faultGroupBehavior))
            {
                dynamicRow.UpdateValue(columnName, faultGroupBehavior);
            }
        }

        /// <summary>
        /// Same display conversion for MainType values, with the same "&lt;Unknown Value&gt;"
        /// fallback.
        /// </summary>
        private static string MainTypeToDisplayString(object value)
        {
            if (value is Project.Maintenance.MainType mainType)
            {
                return mainType.ToDisplayValue();
            }
            return "<Unknown Value>";
        }

        /// <summary>
        /// Parses display text into a MainType and stores it in the cell; unparseable text is
        /// ignored.
        /// </summary>
        private static void SetMainTypeCells(DynamicRow dynamicRow, string columnName, string value)
        {
            if (Project.Maintenance.MainTypeClass.TryParseDisplayString(value, out Project.Maintenance.MainType mainType))
            {
                dynamicRow.UpdateValue(columnName, mainType);
            }
        }

        public RepairItemGroupViewSettings() { }

        /// <summary>
        /// Adds the fixed, editable name column and then the user's selected columns, so the name
        /// is always the first grid column.
        /// </summary>
        public override void InitializeGrid(DataGrid gridView)
        {
            // The context item is kept in the column's Tag, which lets edit handlers find the
            // column name "Repair Item Group Name" that UpdateObject and UpdateCell test for.
            GridContextItem gridContextItem = new GridContextItem("Repair Item Group Name", GridDataType.String, ContextItemType.ItemDetails, false, Colors.Repair.ToSKColor())
            {
                MinimumColumnWidth = 400
            };
            // The column is bound two-way to the first entry of the row's Values, so editing the
            // name writes back through the row.
            DataGridTextColumn dataGridTextColumn = new DataGridTextColumn
            {
                Header = "Repair Item Group Name",
                IsReadOnly = false,
                MinWidth = 200,
                Tag = gridContextItem,
                Binding = new Binding("Values[0]")
                {
                    Mode = BindingMode.TwoWay
                }
            };
            gridView.Columns.Add(dataGridTextColumn);
            // Because the name column is added first, selected column k ends up at grid index k +
            // 1, which is the offset FillGrid uses to read headers.
            BuildGridColumns(gridView);
        }

        /// <summary>
        /// Builds the column-picker tree: a details node and a relationships node every time, plus
        /// an attributes node when the design defines maintenance attributes. With no diagnostic or
        /// no design, the list is left untouched.
        /// </summary>
        public override void FillViewControlTree(List<GridViewTreeNode> rootList, Workbench.WorkbenchDiagnostic diagnostic, Collections.SelectedObjects.SelectedObjectGridContextTypeCollection contentTypes)
        {
            if (diagnostic == null)
            {
                return;
            }
            Project.ProjectData design = diagnostic.Design;
            if (design == null)
            {
                return;
            }
            GridViewTreeNode item = new GridViewTreeNode
            {
                Name = "Repair Item Group Details"
            };
            rootList.Add(item);
            AbstractViewSettings.UpdateNode(item, RepairItemGroupViewSettings._faultGroupsDetails);
            GridViewTreeNode relationshipsNode = new GridViewTreeNode
            {
                Name = "Repair Item Group Relationships"
            };
            rootList.Add(relationshipsNode);
            AbstractViewSettings.UpdateNode(relationshipsNode, RepairItemGroupViewSettings._faultGroupRelationships);
            // The attributes node is added only when there is at least one maintenance attribute,
            // so a design without any shows no empty node.
            if (design != null && design.MaintenanceAttributes.Count > 0)
            {
                GridViewTreeNode attributesNode = new GridViewTreeNode
                {
                    Name = "Repair Item Group Attributes"
                };
                rootList.Add(attributesNode);
                AbstractViewSettings.UpdateAttributesNode(attributesNode, design.MaintenanceAttributes);
            }
        }

        /// <summary>
        /// Reacts to a check change in the picker tree. Group nodes rebuild their children from the
        /// matching column list or the design's attributes, and leaf nodes add their column to
        /// SelectedColumns or remove it.
        /// </summary>
        public override void TreeControlAfterCheck(GridViewTreeNode node, Workbench.WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null)
            {
                return;
            }
            Project.ProjectData design = diagnostic.Design;
            if (design == null)
            {
                return;
            }
            // A null node is ignored; the diagnostic and design checks above also return early
            // when either is missing.
            if (node != null)
            {
                string name = node.Name;
                switch (name)
                {
                    case "Repair Item Group Details":
                        {
                            AddRemoveChildren(node, RepairItemGroupViewSettings._faultGroupsDetails);
                            break;
                        }
                    case "Repair Item Group Relationships":
                        {
                            AddRemoveChildren(node, RepairItemGroupViewSettings._faultGroupRelationships);
                            break;
                        }
                    case "Repair Item Group Attributes":
                        {
                            // The design's maintenance attributes are offered as children of the
                            // attributes node.
                            List<Project.Types.ValueTemplate> valueTemplates = new List<Project.Types.ValueTemplate>();
                            foreach (Project.Types.ValueTemplate attribute in design.MaintenanceAttributes)
                            {
                                valueTemplates.Add(attribute);
                            }
                            AddAttributeChildren(node, valueTemplates, design);
                            break;
                        }
                    // Any other node is a leaf. A leaf with no Item does nothing; otherwise its
                    // checked state decides whether its column is in SelectedColumns.
                    default:
                        {
                            GridContextItem item = node.Item;
                            if (item == null)
                            {
                                break;
                            }
                            if (!node.IsChecked)
                            {
                                base.SelectedColumns.Remove(item);
                                break;
                            }
                            else
                            {
                                base.SelectedColumns.Add(item);
                                break;
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Fills the grid with one row per selected fault group that passes the filter, reading
        /// each value by its grid column header. The rows are handed to PostFillAndSelect together
        /// with the saved selection.
        /// </summary>
        public override void FillGrid(DataGrid gridView, Collections.SelectedObjects.SelectedObjectCollection2 selectedObjects, Workbench.WorkbenchDiagnostic diagnostic, string filter)
        {
            if (diagnostic == null)
            {
                return;
            }
            Project.Scripting.LayoutList layouts = diagnostic.Layouts;
            Project.ProjectData design = diagnostic.Design;
            if (design == null)
            {
                return;
            }
            // PreFill returns the selected index to restore and the context item whose column is
            // used for filtering in RowIsNotFiltered below.
            AbstractViewSettings.PreFill(gridView, out var selectedIndex, out var gridContextItem);
            Collections.SelectedObjects.SelectedRepairItemGroupCollection faultGroup = selectedObjects.RepairItemFaultGroups;
            int count = faultGroup.Count;
            // With no selected groups the method returns here, so PostFillAndSelect is never
            // called.
            if (count <= 0)
            {
                return;
            }
            int columnCount = base.SelectedColumns.Count;
            List<object[]> objArrays = new List<object[]>(count);
            List<bool[]> flags = new List<bool[]>(count);
            List<object> objs = new List<object>(count);
            // Before any rows are built, a selected Screen Layout column has its combo choices
            // cleared and rebuilt from the diagnostic's current layouts, so the choices match the
            // layouts present at this fill.
            for (int i = 0; i < columnCount; i++)
            {
                GridContextItem item = base.SelectedColumns[i];
                if (item.ColumnName.Equals("Screen Layout"))
                {
                    item.ComboBoxItems.Clear();
                    foreach (Project.Scripting.ViewPanelLayout viewPanelLayout in layouts)
                    {
                        item.ComboBoxItems.Add(new ComboBoxGridItem(viewPanelLayout.Name, viewPanelLayout, Colors.Repair.ToSKColor()));
                    }
                }
            }
            // Each group that survives the filter adds three parallel entries: the object, its
            // value array and its flag array, all at the same list index.
            for (int j = 0; j < count; j++)
            {
                Project.Maintenance.FaultGroupRepairItemHashList faultGroupRepairItemHashList = faultGroup[j];
                if (this.RowIsNotFiltered(faultGroupRepairItemHashList, filter, gridContextItem, diagnostic))
                {
                    objs.Add(faultGroupRepairItemHashList);
                    // Value slot 0 holds the group object, slot 1 its name and slot k + 2 the
                    // value for selected column k, so three selected columns give object[5] and
                    // bool[3]. Flags not set below stay false.
                    object[] objArray = new object[base.SelectedColumns.Count + 2];
                    bool[] rowFlags = new bool[base.SelectedColumns.Count];
                    objArray[0] = faultGroupRepairItemHashList;
                    objArray[1] = faultGroupRepairItemHashList.Name;
                    for (int k = 0; k < columnCount; k++)
                    {
                        // The header is taken from the grid column, which must be in the same
                        // order as SelectedColumns; a null header becomes an empty string that
                        // matches no case below.
                        string header = gridView.Columns[k + 1].Header?.ToString() ?? string.Empty;
                        ContextItemType itemType = base.SelectedColumns[k].ItemType;
                        // Columns that are neither details nor attributes are skipped and keep a
                        // null value.
                        if (itemType != ContextItemType.ItemDetails)
                        {
                            if (itemType != ContextItemType.Attribute)
                            {
                                continue;
                            }

                            // Attribute columns look the value up by header name. When the group
                            // has no such attribute the slot stays null and the flag stays false.
                            Project.Types.Attr attr = faultGroupRepairItemHashList.Attributes.FindAttibuteByName(header);
                            if (attr == null)
                            {
                                continue;
                            }
                            objArray[k + 2] = attr.Value?.AttrValue;
                            rowFlags[k] = false;
                        }
                        else
                        {
                            // Detail values are chosen by header text. Default Name, the two
                            // enums, Screen Layout, Repair Items and Messages set their flag to
                            // true; Description and Button Text set false.
                            switch (header)
                            {
                                case "Default Name":
                                    {
                                        objArray[k + 2] = faultGroupRepairItemHashList.DefaultName;
                                        rowFlags[k] = true;
                                        continue;
                                    }
                                case "Description":
                                    {
                                        objArray[k + 2] = faultGroupRepairItemHashList.Description;
                                        rowFlags[k] = false;
                                        continue;
                                    }
                                case "Button Text":
                                    {
                                        objArray[k + 2] = faultGroupRepairItemHashList.ButtonText;
                                        rowFlags[k] = false;
                                        continue;
                                    }
                                case "Fault Group Behavior":
                                    {
                                        objArray[k + 2] = faultGroupRepairItemHashList.FaultGroupBehavior;
                                        rowFlags[k] = true;
                                        continue;
                                    }
                                case "Maintenance Type":
                                    {
                                        objArray[k + 2] = faultGroupRepairItemHashList.MaintenanceType;
                                        rowFlags[k] = true;
                                        continue;
                                    }
                                case "Screen Layout":
                                    {
                                        // The layout object itself is stored, not its ID, so the
                                        // cell can match one of the combo entries built above.
                                        Project.Scripting.ViewPanelLayout screenLayout = layouts.FindByID(faultGroupRepairItemHashList.ScreenLayoutID);
                                        objArray[k + 2] = screenLayout;
                                        rowFlags[k] = true;
                                        continue;
                                    }
                                case "Repair Items":
                                    {
                                        // The repair item names are joined into one multi-line
                                        // string by GetRepairItemsString.
                                        objArray[k + 2] = RepairItemGroupViewSettings.GetRepairItemsString(design, faultGroupRepairItemHashList);
                                        rowFlags[k] = true;
                                        continue;
                                    }
                                case "Messages":
                                    {
                                        // Messages has no value of its own and always shows the
                                        // fixed text "Select to Edit".
                                        objArray[k + 2] = "Select to Edit";
                                        rowFlags[k] = true;
                                        continue;
                                    }
                                // Headers not listed above leave their slot null and their flag
                                // false.
                                default:
                                    {
                                        continue;
                                    }
                            }
                        }
                    }
                    objArrays.Add(objArray);
                    flags.Add(rowFlags);
                }
            }
            // The parallel lists, the filter column and the saved index go to the base class to
            // load the rows and restore the selection.
            AbstractViewSettings.PostFillAndSelect(gridView, objArrays, objs, gridContextItem, selectedIndex, flags);
        }

        /// <summary>
        /// Builds the text for the Repair Items column by looking up each repair item ID in the
        /// design's items, sorting the names with StringUtil.PartialCompare and joining them with
        /// CRLF. A null design returns an empty string.
        /// </summary>
        private static string GetRepairItemsString(Project.ProjectData design, Project.Maintenance.FaultGroupRepairItemHashList faultGroup)
        {
            if (design == null)
            {
                return string.Empty;
            }
            // The list's capacity is the number of IDs, although IDs with no matching item add no
            // name.
            List<string> names = new List<string>(faultGroup.RepairItems.Count);
            foreach (int repairItem in faultGroup.RepairItems)
            {
                if (design == null)
                {
                    continue;
                }
                // IDs with no matching design item are skipped silently, so missing items never
                // appear in the text.
                Project.Design.Item item = design.Items.Find(repairItem);
                if (item == null)
                {
                    continue;
                }
                names.Add(item.Name);
            }
            names.Sort(StringUtil.PartialCompare);
            StringBuilder stringBuilder = new StringBuilder(250);
            foreach (string str in names)
            {
                // The separator goes only between names, so a single name has no line break and an
                // empty list gives an empty string.
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append("\r\n");
                }
                stringBuilder.Append(str);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns true when a row should stay visible for the filter text in the given column. Any
        /// missing input, a blank filter, a row that is not a fault group or a column it does not
        /// handle keeps the row.
        /// </summary>
        public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, Workbench.WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null)
            {
                return true;
            }
            Project.Scripting.LayoutList layouts = diagnostic.Layouts;
            Project.ProjectData design = diagnostic?.Design;
            if (design == null)
            {
                return true;
            }
            if (item == null)
            {
                return true;
            }
            // A blank or whitespace-only filter keeps every row.
            if (string.IsNullOrWhiteSpace(filter))
            {
                return true;
            }
            // Every comparison below is case-insensitive as well, so lowering the filter does not
            // change which rows match.
            string lower = filter.ToLower();
            string columnName = item.ColumnName;
            if (!(rowobject is Project.Maintenance.FaultGroupRepairItemHashList repairItemGroup))
            {
                return true;
            }
            ContextItemType itemType = item.ItemType;
            // Attribute columns match on the attribute's value text. A missing attribute or a
            // blank value keeps the row whatever the filter is.
            if (itemType != ContextItemType.ItemDetails)
            {
                if (itemType != ContextItemType.Attribute)
                {
                    return true;
                }
                else
                {
                    Project.Types.Attr attr = repairItemGroup.Attributes.FindAttibuteByName(item.ColumnName);
                    if (attr != null)
                    {
                        string str = attr.Value?.AttrValue?.ToString() ?? string.Empty;
                        if (!string.IsNullOrWhiteSpace(str))
                        {
                            return str.Contains(lower, StringComparison.CurrentCultureIgnoreCase);
                        }
                    }
                    return true;
                }
            }
            else
            {
                switch (columnName)
                {
                    // Matches the text of the boolean, so a filter of "tr" keeps groups whose
                    // DefaultName is true ("True") and hides those with false ("False").
                    case "Default Name":
                        {
                            return repairItemGroup.DefaultName.ToString().Contains(lower, StringComparison.CurrentCultureIgnoreCase);
                        }
                    case "Description":
                        {
                            // An empty description keeps the row, so filtering on Description only
                            // hides groups that have text which does not match.
                            if (string.IsNullOrWhiteSpace(repairItemGroup.Description))
                            {
                                return true;
                            }
                            return repairItemGroup.Description.Contains(lower, StringComparison.CurrentCultureIgnoreCase);
                        }
                    case "Button Text":
                        {
                            if (string.IsNullOrWhiteSpace(repairItemGroup.ButtonText))
                            {
                                return true;
                            }
                            return repairItemGroup.ButtonText.Contains(lower, StringComparison.CurrentCultureIgnoreCase);
                        }
                    case "Fault Group Behavior":
                        {
                            // Filters on the same display text the grid shows, using the converter
                            // hooked up in the static constructor; with no converter the row is
                            // kept.
                            if (item.ValueToString == null)
                            {
                                return true;
                            }
                            return (item.ValueToString(repairItemGroup.FaultGroupBehavior) ?? string.Empty).Contains(lower, StringComparison.CurrentCultureIgnoreCase);
                        }
                    case "Maintenance Type":
                        {
                            if (item.ValueToString == null)
                            {
                                return true;
                            }
                            return (item.ValueToString(repairItemGroup.MaintenanceType) ?? string.Empty).Contains(lower, StringComparison.CurrentCultureIgnoreCase);
                        }
                    case "Screen Layout":
                        {
                            // A group whose layout ID finds no layout is kept; otherwise the
                            // layout's name must contain the filter.
                            Project.Scripting.ViewPanelLayout layout = layouts.FindByID(repairItemGroup.ScreenLayoutID);
                            if (layout == null)
                            {
                                return true;
                            }
                            return layout.Name.Contains(lower, StringComparison.CurrentCultureIgnoreCase);
                        }
                    // Matches against the full joined name list, so a filter hits when any one
                    // repair item's name contains it.
                    case "Repair Items":
                        {
                            string repairItemsString = RepairItemGroupViewSettings.GetRepairItemsString(design, repairItemGroup);
                            return repairItemsString.Contains(lower, StringComparison.CurrentCultureIgnoreCase);
                        }
                }
            }
            // Detail columns with no case above, such as Messages, never hide a row.
            return true;
        }

        /// <summary>
        /// Writes an edited grid value into the fault group object. Each column takes either a
        /// value of its own type or text it can parse; anything else is ignored, except Screen
        /// Layout, which stores -1 for any non-layout value.
        /// </summary>
        public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, Workbench.WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null)
            {
                return;
            }
            Project.ProjectData design = diagnostic?.Design;
            if (design == null)
            {
                return;
            }
            if (contextItem == null)
            {
                return;
            }
            if (!(selectedObject is Project.Maintenance.FaultGroupRepairItemHashList repairItemGroup))
            {
                return;
            }
            string columnName = contextItem.ColumnName;
            ContextItemType itemType = contextItem.ItemType;
            // Attribute edits are handed to the shared UpdateAttribute helper with the group's
            // attribute list; other non-detail column types are ignored.
            if (itemType != ContextItemType.ItemDetails)
            {
                if (itemType != ContextItemType.Attribute)
                {
                    return;
                }
                AbstractViewSettings.UpdateAttribute(contextItem, repairItemGroup.Attributes, value, design);
                return;
            }
            else
            {
                string name;
                bool defaultName;
                string defaultNameText;
                bool parsedDefaultName;
                string buttonText;
                Project.Maintenance.FaultGroupBehavior faultGroupBehavior;
                string behaviorText;
                Project.Maintenance.FaultGroupBehavior parsedBehavior;
                Project.Maintenance.MainType mainType;
                string mainTypeText;
                Project.Maintenance.MainType parsedMainType;
                // Columns are matched by exact, case-sensitive name. The name column is included
                // here because its context item comes from InitializeGrid rather than from the
                // details array.
                if (columnName.Equals("Repair Item Group Name"))
                {
                    // Only a string is accepted, so a null value leaves the name unchanged while
                    // an empty string clears it.
                    name = value as string;
                    if (name == null)
                    {
                        return;
                    }
                    repairItemGroup.Name = name;
                    return;
                }
                else if (columnName.Equals("Description"))
                {
                    if (value is string description)
                    {
                        repairItemGroup.Description = description;
                    }
                    return;
                }
                else if (columnName.Equals("Default Name"))
                {
                    // The checkbox gives a bool directly; text is also accepted when bool.TryParse
                    // takes it, so "true" or "False" work and "yes" is ignored.
                    if (value is bool)
                    {
                        defaultName = (bool)value;
                        repairItemGroup.DefaultName = defaultName;
                        return;
                    }
                    defaultNameText = value as string;
                    if (defaultNameText == null || !bool.TryParse(defaultNameText, out parsedDefaultName))
                    {
                        return;
                    }
                    repairItemGroup.DefaultName = parsedDefaultName;
                    return;
                }
                else if (columnName.Equals("Button Text"))
                {
                    buttonText = value as string;
                    if (buttonText == null)
                    {
                        return;
                    }
                    repairItemGroup.ButtonText = buttonText;
                    return;
                }
                else if (columnName.Equals("Fault Group Behavior"))
                {
                    // An enum value from the combo is stored directly; display text such as the
                    // combo's labels is parsed with TryParseDisplayString, and text that fails to
                    // parse leaves the field unchanged.
                    if (value is Project.Maintenance.FaultGroupBehavior)
                    {
                        faultGroupBehavior = (Project.Maintenance.FaultGroupBehavior)value;
                        repairItemGroup.FaultGroupBehavior = faultGroupBehavior;
                        return;
                    }
                    behaviorText = value as string;
                    if (behaviorText == null || !Project.Maintenance.FaultGroupBehaviorClass.TryParseDisplayString(behaviorText, out parsedBehavior))
                    {
                        return;
                    }
                    repairItemGroup.FaultGroupBehavior = parsedBehavior;
                    return;
                }
                else if (columnName.Equals("Maintenance Type"))
                {
                    if (value is Project.Maintenance.MainType)
                    {
                        mainType = (Project.Maintenance.MainType)value;
                        repairItemGroup.MaintenanceType = mainType;
                        return;
                    }
                    mainTypeText = value as string;
                    if (mainTypeText == null || !Project.Maintenance.MainTypeClass.TryParseDisplayString(mainTypeText, out parsedMainType))
                    {
                        return;
                    }
                    repairItemGroup.MaintenanceType = parsedMainType;
                    return;
                }
                else if (!columnName.Equals("Screen Layout"))
                {
                    return;
                }
                else
                {
                    // A non-layout value, including null, sets the ID to -1; a layout stores its
                    // ID.
                    if (!(value is Project.Scripting.ViewPanelLayout))
                    {
                        repairItemGroup.ScreenLayoutID = -1;
                        return;
                    }
                    else
                    {
                        repairItemGroup.ScreenLayoutID = (value as Project.Scripting.ViewPanelLayout).ID;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors UpdateObject but writes the accepted value into the row's cell, applying the
        /// same type checks and parsing, so a value UpdateObject rejects also leaves the cell
        /// unchanged.
        /// </summary>
        public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, Workbench.WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null)
            {
                return;
            }
            Project.ProjectData design = diagnostic.Design;
            if (design == null)
            {
                return;
            }
            if (contextItem == null)
            {
                return;
            }
            if (!(selectedObject is Project.Maintenance.FaultGroupRepairItemHashList repairItemGroup))
            {
                return;
            }
            string columnName = contextItem.ColumnName;
            ContextItemType itemType = contextItem.ItemType;
            Project.Types.Attr attr;
            // For attributes the model is updated first and then read back, so the cell shows the
            // value as UpdateAttribute stored it rather than the raw input.
            if (itemType != ContextItemType.ItemDetails)
            {
                if (itemType != ContextItemType.Attribute)
                {
                    return;
                }
                AbstractViewSettings.UpdateAttribute(contextItem, repairItemGroup.Attributes, value, design);
                // If the attribute cannot be found after the update, the cell is left as it was.
                attr = repairItemGroup.Attributes.FindAttibuteByName(contextItem.ColumnName);
                if (attr != null)
                {
                    dynamicRow.UpdateValue(contextItem.ColumnName, attr.Value?.AttrValue);
                }
                return;
            }
            else
            {
                string name;
                bool defaultName;
                string defaultNameText;
                bool parsedDefaultName;
                string buttonText;
                Project.Maintenance.FaultGroupBehavior faultGroupBehavior;
                string behaviorText;
                Project.Maintenance.FaultGroupBehavior parsedBehavior;
                Project.Maintenance.MainType mainType;
                string mainTypeText;
                Project.Maintenance.MainType parsedMainType;
                // Each branch below accepts the same input as the matching branch in UpdateObject
                // and passes the result to the row's UpdateValue under the column's name.
                if (columnName.Equals("Repair Item Group Name"))
                {
                    name = value as string;
                    if (name == null)
                    {
                        return;
                    }
                    dynamicRow.UpdateValue(columnName, name);
                    return;
                }
                else if (columnName.Equals("Description"))
                {
                    if (value is string description)
                    {
                        dynamicRow.UpdateValue(columnName, description);
                    }
                    return;
                }
                else if (columnName.Equals("Default Name"))
                {
                    if (value is bool)
                    {
                        defaultName = (bool)value;
                        dynamicRow.UpdateValue(columnName, defaultName);
                        return;
                    }
                    defaultNameText = value as string;
                    if (defaultNameText == null || !bool.TryParse(defaultNameText, out parsedDefaultName))
                    {
                        return;
                    }
                    dynamicRow.UpdateValue(columnName, parsedDefaultName);
                    return;
                }
                else if (columnName.Equals("Button Text"))
                {
                    buttonText = value as string;
                    if (buttonText == null)
                    {
                        return;
                    }
                    dynamicRow.UpdateValue(columnName, buttonText);
                    return;
                }
                else if (columnName.Equals("Fault Group Behavior"))
                {
                    if (value is Project.Maintenance.FaultGroupBehavior)
                    {
                        faultGroupBehavior = (Project.Maintenance.FaultGroupBehavior)value;
                        dynamicRow.UpdateValue(columnName, faultGroupBehavior);
                        return;
                    }
                    behaviorText = value as string;
                    if (behaviorText == null || !Project.Maintenance.FaultGroupBehaviorClass.TryParseDisplayString(behaviorText, out parsedBehavior))
                    {
                        return;
                    }
                    dynamicRow.UpdateValue(columnName, parsedBehavior);
                    return;
                }
                else if (columnName.Equals("Maintenance Type"))
                {
                    if (value is Project.Maintenance.MainType)
                    {
                        mainType = (Project.Maintenance.MainType)value;
                        dynamicRow.UpdateValue(columnName, mainType);
                        return;
                    }
                    mainTypeText = value as string;
                    if (mainTypeText == null || !Project.Maintenance.MainTypeClass.TryParseDisplayString(mainTypeText, out parsedMainType))
                    {
                        return;
                    }
                    dynamicRow.UpdateValue(columnName, parsedMainType);
                    return;
                }
                else if (!columnName.Equals("Screen Layout"))
                {
                    return;
                }
                else
                {
                    // Unlike FillGrid, which puts the layout object in this cell, this branch
                    // writes an integer ID: -1 for a non-layout value, or the layout's ID.
                    if (!(value is Project.Scripting.ViewPanelLayout))
                    {
                        dynamicRow.UpdateValue(columnName, -1);
                        return;
                    }
                    else
                    {
                        dynamicRow.UpdateValue(columnName, (value as Project.Scripting.ViewPanelLayout).ID);
                        return;
                    }
                }
            }
        }
    }
}
