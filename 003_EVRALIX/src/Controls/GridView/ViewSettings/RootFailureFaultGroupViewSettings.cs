/*
 * Defines a grid view over root failure fault groups: which columns exist, how each row is filled,
 * how rows are filtered, and how edits are written back. The static detail and relationship column
 * arrays feed both the column-chooser tree and the grid. Checking tree nodes adds or removes
 * entries in SelectedColumns, and FillGrid then builds one value row per selected column.
 * RowIsNotFiltered decides which fault groups become rows. After a cell edit, UpdateObject writes
 * the value into the FaultGroup model and UpdateCell writes it into the DynamicRow that the grid
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Types;
using EVRALIX.Utility;
using EVRALIX.Workbench;
using Avalonia.Controls;
using Avalonia.Data;

namespace EVRALIX.Controls.GridView.ViewSettings
{
    /// <summary>
    /// Grid settings for root failure fault groups; every public override returns early and does
    /// nothing when the diagnostic or its Design is null.
    /// </summary>
    public class RootFailureFaultGroupViewSettings : AbstractViewSettings
    {
        /// <summary>
        /// Optional detail columns offered in the column chooser. The boolean and enum columns
        /// carry their own combo box choices and types. The detail comparisons elsewhere in this
        /// class use these exact column-name strings, so renaming an entry here also means changing
        /// those comparisons.
        /// </summary>
        private static readonly GridContextItem[] _faultGroupsDetails = new GridContextItem[]
        {
            new GridContextItem("Use Repair Item Settings", GridDataType.Boolean, ContextItemType.ItemDetails, false, Draw.Colors.LightBlue.ToSKColor(), new ComboBoxGridItem[]
            {
                new ComboBoxGridItem("True", true, Draw.Colors.LightBlue.ToSKColor()),
                new ComboBoxGridItem("False", false, Draw.Colors.Navy.ToSKColor()),
            }, typeof(bool)),
            new GridContextItem("Repair Item Group", GridDataType.String, ContextItemType.ItemDetails, false)
            { 
                MaximumAutoColumnWidth = 400
            },
            new GridContextItem("Default Name", GridDataType.Boolean, ContextItemType.ItemDetails, false, Draw.Colors.LightBlue.ToSKColor(), new ComboBoxGridItem[]
            {
                new ComboBoxGridItem("True", true, Draw.Colors.LightBlue.ToSKColor()),
                new ComboBoxGridItem("False", false, Draw.Colors.Navy.ToSKColor()),
            }, typeof(bool)),
            new GridContextItem("Description", GridDataType.String, ContextItemType.ItemDetails, false),
            new GridContextItem("Button Text", GridDataType.String, ContextItemType.ItemDetails, false),
            new GridContextItem("Fault Group Behavior", GridDataType.Enum, ContextItemType.ItemDetails, false, Draw.Colors.LightBlue.ToSKColor(), new ComboBoxGridItem[]
            {
                new ComboBoxGridItem("Prompt And Retest", FaultGroupBehavior.PromptAndRetest, Draw.Colors.LightGreen.ToSKColor()),
                new ComboBoxGridItem("Retest Only", FaultGroupBehavior.RetestOnly, Draw.Colors.YellowGreen.ToSKColor()),
            }, typeof(FaultGroupBehavior)),
            new GridContextItem("Maintenance Type", GridDataType.Enum, ContextItemType.ItemDetails, false, Draw.Colors.LightBlue.ToSKColor(), new ComboBoxGridItem[]
            {
                new ComboBoxGridItem("Replace", MainType.Replace, Draw.Colors.LightBlue.ToSKColor()),
                new ComboBoxGridItem("Repair", MainType.Repair, Draw.Colors.LightBlue.ToSKColor()),
                new ComboBoxGridItem("Inspect", MainType.Inspect, Draw.Colors.LightBlue.ToSKColor()),
                new ComboBoxGridItem("Adjust", MainType.Adjust, Draw.Colors.LightBlue.ToSKColor()),
            }, typeof(MainType)),
            new GridContextItem("Screen Layout", GridDataType.Enum, ContextItemType.ItemDetails, false, Draw.Colors.PaleGoldenrod.ToSKColor()),
        };

        /// <summary>
        /// C# runs the static field initializers before this body, so both column arrays already
        /// exist when the display converters are attached here.
        /// </summary>
        static RootFailureFaultGroupViewSettings()
        {
            // Attaches converters that turn the enum values into display text; RowIsNotFiltered
            // calls them through item.ValueToString.
            SetValueToString(_faultGroupsDetails, "Fault Group Behavior", FaultGroupBehaviorToDisplayString);
            SetValueToString(_faultGroupsDetails, "Maintenance Type", MainTypeToDisplayString);
        }

        /// <summary>
        /// Relationship columns that list linked repair items, functions, failure modes and
        /// messages, each shown as one text cell per fault group.
        /// </summary>
        private static readonly GridContextItem[] _faultGroupRelationships = new GridContextItem[]
        {
            new GridContextItem("Repair Items", GridDataType.String, ContextItemType.ItemDetails, true),
            new GridContextItem("Functions", GridDataType.String, ContextItemType.ItemDetails, true),
            new GridContextItem("Failure Modes", GridDataType.String, ContextItemType.ItemDetails, true),
            new GridContextItem("Messages", GridDataType.String, ContextItemType.ItemDetails, false)
        };

        /// <summary>
        /// Returns the display text for a FaultGroupBehavior, or "&lt;Unknown Value&gt;" when given
        /// anything else, including null.
        /// </summary>
        private static string FaultGroupBehaviorToDisplayString(object value)
        {
            if (value is FaultGroupBehavior behavior)
                return behavior.ToDisplayValue();
            return "<Unknown Value>";
        }

        /// <summary>
        /// Same as FaultGroupBehaviorToDisplayString, but for MainType values.
        /// </summary>
        private static string MainTypeToDisplayString(object value)
        {
            if (value is MainType type)
                return type.ToDisplayValue();
            return "<Unknown Value>";
        }

        /// <summary>
        /// Identifies the kind of rows this settings object fills.
        /// </summary>
        public override GridContentsType ContentsType => GridContentsType.RootFailureFaultGroups;

        /// <summary>
        /// Exposes the static arrays so other code can read the available column definitions.
        /// </summary>
        public static GridContextItem[] FaultGroupsDetails => _faultGroupsDetails;
        public static GridContextItem[] FaultGroupRelationships => _faultGroupRelationships;

        /// <summary>
        /// Sets up the grid columns. The name column is always added first, then BuildGridColumns
        /// adds the rest. FillGrid relies on this order when it reads the header of selected column
        /// sc at grid column sc + 1.
        /// </summary>
        public override void InitializeGrid(DataGrid gridView)
        {
            // The editable name column has its own GridContextItem tag, so edits to it reach
            // UpdateObject and UpdateCell under the name "Root Failure Group Name".
            gridView.Columns.Add(new DataGridTextColumn
            {
                Header = "Root Failure Group Name",
                IsReadOnly = false,
                MinWidth = 200,
                Tag = new GridContextItem("Root Failure Group Name", GridDataType.String, ContextItemType.ItemDetails, false, Draw.Colors.PaleGoldenrod.ToSKColor())
                {
                    MaximumAutoColumnWidth = 400,
                    MinimumColumnWidth = 200
                },
                Binding = new Binding("Values[0]")
                {
                    Mode = Avalonia.Data.BindingMode.TwoWay
                }
            });

            // Adds the remaining grid columns after the fixed name column.
            BuildGridColumns(gridView);
        }

        /// <summary>
        /// Fills the column-chooser tree with group nodes. The node names given here must match the
        /// switch cases in TreeControlAfterCheck exactly, or checking the node has no effect.
        /// </summary>
        public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, Collections.SelectedObjects.SelectedObjectGridContextTypeCollection contentTypes)
        {
            if (diagnostic == null) return;
            ProjectData design = diagnostic.Design;
            if (design == null) return;

            // The details and relationships groups are always added, each filled from its static
            // column array.
            GridViewTreeNode node = new GridViewTreeNode() { Name = "Root Failure Group Details" };
            rootList.Add(node);
            UpdateNode(node, _faultGroupsDetails);
            node = new GridViewTreeNode() { Name = "Root Failure Group Relationships" };
            rootList.Add(node);
            UpdateNode(node, _faultGroupRelationships);
            // The attributes group is added only when the design defines at least one maintenance
            // attribute, so an empty attribute list never shows up as an empty group.
            if (design != null && design.MaintenanceAttributes.Count > 0)
            {
                node = new GridViewTreeNode() { Name = "Root Failure Group Attributes" };
                rootList.Add(node);
                UpdateAttributesNode(node, design.MaintenanceAttributes);
            }
        }

        /// <summary>
        /// Handles a check-box change in the column tree. Group nodes rebuild their children; a
        /// leaf carrying a GridContextItem adds that column to SelectedColumns or removes it.
        /// </summary>
        public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) return;
            ProjectData design = diagnostic?.Design;
            if (design == null) return;

            if (node != null)
            {
                // The dispatch is by the node's display name, so these strings must stay in step
                // with FillViewControlTree.
                switch (node.Name)
                {
                    case "Root Failure Group Details":
                        AddRemoveChildren(node, _faultGroupsDetails);
                        break;
                    case "Root Failure Group Relationships":
                        AddRemoveChildren(node, _faultGroupRelationships);
                        break;
                    case "Root Failure Group Attributes":
                        if (true)
                        {
                            // Copies the design's maintenance attributes into a new list and
                            // passes that list to AddAttributeChildren together with the design.
                            List<ValueTemplate> attributes = new List<ValueTemplate>();
                            foreach (ValueTemplate t in design.MaintenanceAttributes)
                            {
                                attributes.Add(t);
                            }
                            AddAttributeChildren(node, attributes, design);
                        }
                        break;
                    // Any other node counts as a column leaf. Nodes whose Item is not a
                    // GridContextItem are ignored.
                    default:
                        if (node.Item is GridContextItem item)
                        {
                            // Checking adds the column and unchecking removes it; FillGrid then
                            // builds one value per entry in SelectedColumns, in that order.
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
        /// Builds the row data for the grid. Each kept row is [faultGroup, name, one value per
        /// selected column], with a matching bool flag per selected column, and PostFillAndSelect
        /// receives all of it.
        /// </summary>
        public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, string filter)
        {
            if (diagnostic == null) return;
            ProjectData design = diagnostic.Design;
            if (design == null) return;

            // PreFill supplies the selected row index and the column used for filtering. With no
            // identifier column no row can be filtered or keyed, so nothing is filled.
            PreFill(gridView, out int selectedIndex, out GridContextItem identifierItem);
            if (identifierItem == null) return;
            // With no fault groups selected, the method returns before PostFillAndSelect runs.
            SelectedFaultGroupCollection objectList = selectedObjects.RootFailureFaultGroups;
            int numberOfSelectedObjects = objectList.Count;
            if (numberOfSelectedObjects <= 0) return;

            // All three lists are sized up front to the number of selected fault groups, which is
            // the most rows that can pass the filter.
            int numberOfSelectedProperties = SelectedColumns.Count;
            List<object[]> values = new List<object[]>(numberOfSelectedObjects);
            List<bool[]> cellFlags = new List<bool[]>(numberOfSelectedObjects);
            List<object> filteredSelectedObjects = new List<object>(numberOfSelectedObjects);
            // Before any row is built, the Screen Layout combo choices are rebuilt from the
            // diagnostic's current layouts.
            for (int c = 0; c < numberOfSelectedProperties; c++)
            {
                GridContextItem contextItem = SelectedColumns[c];
                if (contextItem.ColumnName.Equals("Screen Layout"))
                {
                    // Clearing first means repeated fills don't pile up duplicate layout entries.
                    contextItem.ComboBoxItems.Clear();
                    foreach (ViewPanelLayout p in diagnostic.Layouts)
                    {
                        contextItem.ComboBoxItems.Add(new ComboBoxGridItem(p.Name, p, Draw.Colors.PaleGoldenrod.ToSKColor()));
                    }
                }
            }
            // Each selected fault group becomes a row only if RowIsNotFiltered accepts it under
            // the current filter and identifier column.
            for (int i = 0; i < numberOfSelectedObjects; i++)
            {
                EVRALIX.Project.Maintenance.FaultGroup faultGroup = objectList[i];
                if (RowIsNotFiltered(faultGroup, filter, identifierItem, diagnostic))
                {
                    filteredSelectedObjects.Add(faultGroup);
                    // Two more slots than there are columns: slot 0 holds the FaultGroup object
                    // and slot 1 its name. The value for selected column sc goes in slot sc + 2.
                    // For example, with 3 selected columns the array has 5 slots and the third
                    // column's value is at index 4.
                    object[] rowValues = new object[SelectedColumns.Count + 2];
                    bool[] rowFlags = new bool[SelectedColumns.Count];
                    rowValues[0] = faultGroup;
                    rowValues[1] = faultGroup.Name;
                    // The grid header, not the GridContextItem, picks the value. Grid column 0 is
                    // the name column, so selected column sc is read at grid column sc + 1.
                    for (int sc = 0; sc < numberOfSelectedProperties; sc++)
                    {
                        string columnHeader = gridView.Columns[sc + 1].Header?.ToString() ?? "";
                        switch (SelectedColumns[sc].ItemType)
                        {
                            // For detail columns each cell gets a flag that is passed to
                            // PostFillAndSelect: Description and Button Text get false and the
                            // other detail columns get true. A header that matches no case leaves
                            // its value slot null and its flag false.
                            case ContextItemType.ItemDetails:
                                switch (columnHeader)
                                {
                                    case "Default Name":
                                        rowValues[sc + 2] = faultGroup.DefaultName;
                                        rowFlags[sc] = true;
                                        break;
                                    case "Description":
                                        rowValues[sc + 2] = faultGroup.Description;
                                        rowFlags[sc] = false;
                                        break;
                                    case "Button Text":
                                        rowValues[sc + 2] = faultGroup.ButtonText;
                                        rowFlags[sc] = false;
                                        break;
                                    case "Fault Group Behavior":
                                        rowValues[sc + 2] = faultGroup.FaultGroupBehavior;
                                        rowFlags[sc] = true;
                                        break;
                                    case "Maintenance Type":
                                        rowValues[sc + 2] = faultGroup.MaintenanceType;
                                        rowFlags[sc] = true;
                                        break;
                                    // The layout is looked up by the stored ID. When no layout has
                                    // that ID, the cell holds whatever FindByID returns for a
                                    // miss.
                                    case "Screen Layout":
                                        ViewPanelLayout layout = diagnostic.Layouts.FindByID(faultGroup.ScreenLayoutID);
                                        rowValues[sc + 2] = layout;
                                        rowFlags[sc] = true;
                                        break;
                                    // The three relationship columns show each linked object's
                                    // name on its own line, using the helpers below.
                                    case "Repair Items":
                                        rowValues[sc + 2] = GetRepairItemsString(design, faultGroup);
                                        rowFlags[sc] = true;
                                        break;
                                    case "Functions":
                                        rowValues[sc + 2] = GetRepairFunctionsString(design, faultGroup);
                                        rowFlags[sc] = true;
                                        break;
                                    case "Failure Modes":
                                        rowValues[sc + 2] = GetRepairFailureModesString(design, faultGroup);
                                        rowFlags[sc] = true;
                                        break;
                                    case "Repair Item Group":
                                        rowValues[sc + 2] = faultGroup.RepairItemGroup;
                                        rowFlags[sc] = true;
                                        break;
                                    // Messages always shows fixed text rather than data from the
                                    // fault group.
                                    case "Messages":
                                        rowValues[sc + 2] = "Select to Edit";
                                        rowFlags[sc] = true;
                                        break;
                                    case "Use Repair Item Settings":
                                        rowValues[sc + 2] = faultGroup.UseRepairItemSettings;
                                        rowFlags[sc] = true;
                                        break;
                                }
                                break;
                            // For attribute columns the header is used as the attribute name. If
                            // the fault group has no such attribute, the cell stays null and its
                            // flag stays false.
                            case ContextItemType.Attribute:
                                Attr attr = faultGroup.Attributes.FindAttibuteByName(columnHeader);
                                if (attr != null)
                                {
                                    rowValues[sc + 2] = attr.Value?.AttrValue;
                                    rowFlags[sc] = false;
                                }
                                break;
                        }
                    }
                    // Values and flags are added together, so index i in values, cellFlags and
                    // filteredSelectedObjects always refers to the same row.
                    values.Add(rowValues);
                    cellFlags.Add(rowFlags);
                }
            }
            // Hands the built rows, their source objects and the flags to PostFillAndSelect, which
            // also receives the selected index captured by PreFill.
            PostFillAndSelect(gridView, values, filteredSelectedObjects, identifierItem, selectedIndex, cellFlags);
        }

        /// <summary>
        /// Builds a CRLF-separated, sorted list of the names of the fault group's repair items. IDs
        /// that Items.Find cannot resolve are skipped, so an empty list or no resolvable IDs gives
        /// an empty string.
        /// </summary>
        private static string GetRepairItemsString(ProjectData design, EVRALIX.Project.Maintenance.FaultGroup faultGroup)
        {
            List<string> list = new List<string>(faultGroup.RepairItems.Count);
            foreach (int id in faultGroup.RepairItems)
            {
                if (design != null)
                {
                    EVRALIX.Project.Design.Item item = design.Items.Find(id);
                    if (item != null)
                    {
                        list.Add(item.Name);
                    }
                }
            }
            // Sorting with StringUtil.PartialCompare keeps the cell text in the same order
            // whatever order the IDs were stored in.
            list.Sort(StringUtil.PartialCompare);
            StringBuilder sb = new StringBuilder(250);
            foreach (string s in list)
            {
                // A separator is added only before the second and later entries, so there is no
                // leading or trailing line break.
                if (sb.Length > 0)
                    sb.Append("\r\n");
                sb.Append(s);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds a sorted, CRLF-separated list of root function names. A name is qualified by its
        /// parent item, and by the parent's context when that is not blank. For example, context
        /// "Sys", parent "Pump" and function "Start" give "Sys::Pump::Start". Without a context the
        /// result is "Pump::Start", and with no parent it is "Start".
        /// </summary>
        private static string GetRepairFunctionsString(ProjectData design, EVRALIX.Project.Maintenance.FaultGroup faultGroup)
        {
            // No function IDs returns an empty string straight away, without allocating a list.
            if (faultGroup.RootFunction_IDs.Count == 0) return string.Empty;
            List<string> list = new List<string>(faultGroup.RootFunction_IDs.Count);
            foreach (int id in faultGroup.RootFunction_IDs)
            {
                if (design != null)
                {
                    EVRALIX.Project.Design.Function function = design.Functions.Find(id);
                    if (function != null)
                    {
                        // Only functions that have a parent item get the "::" qualified form; the
                        // others show their bare name.
                        if (function.ParentItemObject != null)
                        {
                            string context = function.ParentItemObject.GetContext();
                            if (!string.IsNullOrWhiteSpace(context))
                            {
                                list.Add(context + "::" + function.ParentItemObject.Name + "::" + function.Name);
                            }
                            else
                            {
                                list.Add(function.ParentItemObject.Name + "::" + function.Name);
                            }
                        }
                        else
                        {
                            list.Add(function.Name);
                        }
                    }
                }
            }
            // Sorted and joined in the same way as in GetRepairItemsString.
            list.Sort(StringUtil.PartialCompare);
            StringBuilder sb = new StringBuilder(250);
            foreach (string s in list)
            {
                if (sb.Length > 0)
                    sb.Append("\r\n");
                sb.Append(s);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same as GetRepairFunctionsString, applied to the root failure mode IDs and the
        /// FailureModes collection.
        /// </summary>
        private static string GetRepairFailureModesString(ProjectData design, EVRALIX.Project.Maintenance.FaultGroup faultGroup)
        {
            // No failure mode IDs gives an empty string at once.
            if (faultGroup.RootFailureMode_IDs.Count == 0) return string.Empty;
            List<string> list = new List<string>(faultGroup.RootFailureMode_IDs.Count);
            foreach (int id in faultGroup.RootFailureMode_IDs)
            {
                if (design != null)
                {
                    EVRALIX.Project.Design.FailureMode failureMode = design.FailureModes.Find(id);
                    if (failureMode != null)
                    {
                        // A failure mode with a parent item is shown as "context::parent::name",
                        // or "parent::name" when the context is blank; one without a parent shows
                        // just its name.
                        if (failureMode.ParentItemObject != null)
                        {
                            string context = failureMode.ParentItemObject.GetContext();
                            if (!string.IsNullOrWhiteSpace(context))
                            {
                                list.Add(context + "::" + failureMode.ParentItemObject.Name + "::" + failureMode.Name);
                            }
                            else
                            {
                                list.Add(failureMode.ParentItemObject.Name + "::" + failureMode.Name);
                            }
                        }
                        else
                        {
                            list.Add(failureMode.Name);
                        }
                    }
                }
            }
            list.Sort(StringUtil.PartialCompare);
            StringBuilder sb = new StringBuilder(250);
            foreach (string s in list)
            {
                if (sb.Length > 0)
                    sb.Append("\r\n");
                sb.Append(s);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns true to keep a row. Missing data, a blank filter, a non-FaultGroup row object or
        /// an unrecognised column all keep the row, so a filter can only hide rows by matching a
        /// known column.
        /// </summary>
        public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) return true;
            ProjectData design = diagnostic.Design;
            if (design == null) return true;
            if (item == null) return true;
            // A null, empty or whitespace filter shows every row.
            if (string.IsNullOrWhiteSpace(filter)) return true;
            // Matching is a substring test that ignores case, on the text shown for the identifier
            // column.
            string lowerFilter = filter.ToLower();
            string columnName = item.ColumnName;
            EVRALIX.Project.Maintenance.FaultGroup faultGroup = rowobject as EVRALIX.Project.Maintenance.FaultGroup;
            if (faultGroup == null) return true;
            switch (item.ItemType)
            {
                case ContextItemType.ItemDetails:
                    switch (columnName)
                    {
                        // Default Name is matched against the bool's text, "True" or "False". For
                        // example, the filter "tru" keeps only rows whose DefaultName is true.
                        case "Default Name":
                            return faultGroup.DefaultName.ToString().ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                        case "Description":
                            // An empty or whitespace description never matches, so such rows are
                            // hidden whenever a filter is set.
                            return !string.IsNullOrWhiteSpace(faultGroup.Description) && faultGroup.Description.Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                        case "Button Text":
                            return !string.IsNullOrWhiteSpace(faultGroup.ButtonText) && faultGroup.ButtonText.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                        // The enum columns filter on the display text from the converters set in
                        // the static constructor. If there is no converter or it returns null, the
                        // row is kept.
                        case "Fault Group Behavior":
                            {
                                if (item.ValueToString == null) return true;
                                string s = item.ValueToString(faultGroup.FaultGroupBehavior);
                                if (s == null) return true;
                                return s.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                            }
                        case "Maintenance Type":
                            {
                                if (item.ValueToString == null) return true;
                                string s = item.ValueToString(faultGroup.MaintenanceType);
                                if (s == null) return true;
                                return s.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                            }
                        // Filters on the layout name. A fault group whose layout ID matches no
                        // layout is hidden.
                        case "Screen Layout":
                            {
                                ViewPanelLayout layout = diagnostic.Layouts.FindByID(faultGroup.ScreenLayoutID);
                                if (layout != null)
                                {
                                    return layout.Name.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                                }
                                return false;
                            }
                        // The relationship columns rebuild the same joined text the cells show, so
                        // a row is kept when any one of its listed names contains the filter.
                        case "Repair Items":
                            {
                                string repairItems = GetRepairItemsString(design, faultGroup);
                                return repairItems.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                            }
                        case "Functions":
                            {
                                string s = GetRepairFunctionsString(design, faultGroup);
                                return s.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                            }
                        case "Failure Modes":
                            {
                                string s = GetRepairFailureModesString(design, faultGroup);
                                return s.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                            }
                        // Filters on the repair item group's name. A fault group with no group is
                        // hidden.
                        case "Repair Item Group":
                            {
                                FaultGroupRepairItemHashList repairItemGroup = faultGroup.RepairItemGroup;
                                if (repairItemGroup != null)
                                    return repairItemGroup.Name.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                                return false;
                            }
                        case "Use Repair Item Settings":
                            return faultGroup.UseRepairItemSettings.ToString().ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                    }
                    // Detail columns not handled above, such as Messages, fall through to the
                    // final return and never hide a row.
                    break;
                // Attribute columns match on the attribute value's text. A missing attribute or a
                // blank value hides the row.
                case ContextItemType.Attribute:
                    {
                        Attr attr = faultGroup.Attributes.FindAttibuteByName(item.ColumnName);
                        if (attr != null)
                        {
                            string attrStr = attr.Value?.AttrValue?.ToString();
                            if (!string.IsNullOrWhiteSpace(attrStr))
                                return attrStr.ToLower().Contains(lowerFilter, StringComparison.CurrentCultureIgnoreCase);
                        }
                        return false;
                    }
            }
            return true;
        }

        /// <summary>
        /// Writes an edited cell value into the FaultGroup model. The value may arrive typed or as
        /// a string. A string that can't be parsed, or a column not listed here, leaves the model
        /// unchanged.
        /// </summary>
        public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) return;
            ProjectData design = diagnostic.Design;
            if (design == null) return;
            if (contextItem == null) return;
            EVRALIX.Project.Maintenance.FaultGroup faultGroup = selectedObject as EVRALIX.Project.Maintenance.FaultGroup;
            if (faultGroup == null) return;
            switch (contextItem.ItemType)
            {
                case ContextItemType.ItemDetails:
                    string columnName = contextItem.ColumnName;
                    // The fixed name column from InitializeGrid is handled here by its tag name;
                    // non-string values are ignored.
                    if (columnName.Equals("Root Failure Group Name"))
                    {
                        if (value is string text) faultGroup.Name = text;
                        return;
                    }
                    else if (columnName.Equals("Default Name"))
                    {
                        // Accepts a bool, or a string that bool.TryParse understands, such as
                        // "True" or "false" in any case.
                        if (value is bool defaultFlag)
                            faultGroup.DefaultName = defaultFlag;
                        else if (value is string defaultString && bool.TryParse(defaultString, out bool defaultStringFlag))
                            faultGroup.DefaultName = defaultStringFlag;
                        return;
                    }
                    else if (columnName.Equals("Description"))
                    {
                        if (value is string text) faultGroup.Description = text;
                        return;
                    }
                    else if (columnName.Equals("Button Text"))
                    {
                        if (value is string text) faultGroup.ButtonText = text;
                        return;
                    }
                    else if (columnName.Equals("Fault Group Behavior"))
                    {
                        // A string is converted back from its display text. If
                        // TryParseDisplayString fails, the current behavior is kept.
                        if (value is FaultGroupBehavior type)
                            faultGroup.FaultGroupBehavior = type;
                        else if (value is string behaviorString && FaultGroupBehaviorClass.TryParseDisplayString(behaviorString, out type))
                            faultGroup.FaultGroupBehavior = type;
                        return;
                    }
                    else if (columnName.Equals("Maintenance Type"))
                    {
                        // Same as Fault Group Behavior, using MainTypeClass to read the display
                        // text back.
                        if (value is MainType type)
                            faultGroup.MaintenanceType = type;
                        else if (value is string mainTypeString && MainTypeClass.TryParseDisplayString(mainTypeString, out type))
                            faultGroup.MaintenanceType = type;
                        return;
                    }
                    else if (columnName.Equals("Screen Layout"))
                    {
                        // Anything other than a ViewPanelLayout, null included, sets the layout ID
                        // to -1 rather than leaving the old ID in place.
                        if (value is ViewPanelLayout layout)
                            faultGroup.ScreenLayoutID = layout.ID;
                        else
                            faultGroup.ScreenLayoutID = -1;
                        return;
                    }
                    else if (columnName.Equals("Use Repair Item Settings"))
                    {
                        // Parsed the same way as Default Name.
                        if (value is bool defaultFlag)
                            faultGroup.UseRepairItemSettings = defaultFlag;
                        else if (value is string defaultString && bool.TryParse(defaultString, out bool defaultStringFlag))
                            faultGroup.UseRepairItemSettings = defaultStringFlag;
                        return;
                    }
                    // Relationship and Messages columns have no case here, so edits to them don't
                    // change the model.
                    break;
                // Attribute edits are handled by the shared UpdateAttribute helper, with the
                // design passed in.
                case ContextItemType.Attribute:
                    UpdateAttribute(contextItem, faultGroup.Attributes, value, design);
                    break;
            }
        }

        /// <summary>
        /// Mirrors UpdateObject but writes into the DynamicRow under the column name, so the grid
        /// shows the edit. The same types are accepted and the same parse failures are ignored.
        /// </summary>
        public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic == null) return;
            ProjectData design = diagnostic.Design;
            if (design == null) return;
            if (contextItem == null) return;
            EVRALIX.Project.Maintenance.FaultGroup faultGroup = selectedObject as EVRALIX.Project.Maintenance.FaultGroup;
            if (faultGroup == null) return;
            switch (contextItem.ItemType)
            {
                case ContextItemType.ItemDetails:
                    string columnName = contextItem.ColumnName;
                    if (columnName.Equals("Root Failure Group Name"))
                    {
                        if (value is string text)
                            dynamicRow.UpdateValue(columnName, text);
                        return;
                    }
                    else if (columnName.Equals("Default Name"))
                    {
                        if (value is bool defaultFlag)
                            dynamicRow.UpdateValue(columnName, defaultFlag);
                        else if (value is string defaultString && bool.TryParse(defaultString, out bool defaultStringFlag))
                            dynamicRow.UpdateValue(columnName, defaultStringFlag);
                        return;
                    }
                    else if (columnName.Equals("Description"))
                    {
                        if (value is string text)
                            dynamicRow.UpdateValue(columnName, text);
                        return;
                    }
                    else if (columnName.Equals("Button Text"))
                    {
                        if (value is string text)
                            dynamicRow.UpdateValue(columnName, text);
                        return;
                    }
                    else if (columnName.Equals("Fault Group Behavior"))
                    {
                        if (value is FaultGroupBehavior type)
                            dynamicRow.UpdateValue(columnName, type);
                        else if (value is string behaviorString && FaultGroupBehaviorClass.TryParseDisplayString(behaviorString, out type))
                            dynamicRow.UpdateValue(columnName, type);
                        return;
                    }
                    else if (columnName.Equals("Maintenance Type"))
                    {
                        if (value is MainType type)
                            dynamicRow.UpdateValue(columnName, type);
                        else if (value is string mainTypeString && MainTypeClass.TryParseDisplayString(mainTypeString, out type))
                            dynamicRow.UpdateValue(columnName, type);
                        return;
                    }
                    else if (columnName.Equals("Screen Layout"))
                    {
                        // The cell receives the layout's ID, or -1, rather than the layout object,
                        // matching the value UpdateObject stores.
                        if (value is ViewPanelLayout layout)
                            dynamicRow.UpdateValue(columnName, layout.ID);
                        else
                            dynamicRow.UpdateValue(columnName, -1);
                        return;
                    }
                    else if (columnName.Equals("Use Repair Item Settings"))
                    {
                        if (value is bool defaultFlag)
                            dynamicRow.UpdateValue(columnName, defaultFlag);
                        else if (value is string defaultString && bool.TryParse(defaultString, out bool defaultStringFlag))
                            dynamicRow.UpdateValue(columnName, defaultStringFlag);
                        return;
                    }
                    break;
                // Writes the attribute into the model first, then reads it back by name so the
                // cell shows what the attribute now holds. If the attribute is not found
                // afterwards, the cell is left as it was.
                case ContextItemType.Attribute:
                    UpdateAttribute(contextItem, faultGroup.Attributes, value, design);
                    Attr attr = faultGroup.Attributes.FindAttibuteByName(contextItem.ColumnName);
                    if (attr != null)
                    {
                        dynamicRow.UpdateValue(contextItem.ColumnName, attr.Value?.AttrValue);
                    }
                    break;
            }
        }
    }
}
