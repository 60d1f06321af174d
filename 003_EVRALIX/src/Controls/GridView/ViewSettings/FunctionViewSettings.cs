/*
 * Supplies the function-specific behaviour of a grid view: which columns can be chosen, how the
 * column-chooser tree is built and reacts to checks, which functions become rows, what each cell
 * shows, how a text filter hides rows, and how edits flow back. FillViewControlTree builds the
 * chooser tree, and TreeControlAfterCheck turns checked leaf nodes into entries of the inherited
 * SelectedColumns list. InitializeGrid adds a fixed abbreviation column before the selected ones,
 * and FillGrid relies on that order when it reads column headers at an offset of one. FillGrid
 * gathers functions from the current selection, passes each through RowIsNotFiltered and hands the
 * row arrays to PostFillAndSelect. UpdateObject writes an edited value into the Function, while
 * UpdateCell writes it into the displayed row.
 */
using Avalonia.Controls;
using Avalonia.Data;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Types;
using EVRALIX.Utility;
using EVRALIX.Workbench;
using System;
using System.Collections.Generic;
using System.Text;

namespace EVRALIX.Controls.GridView.ViewSettings
{
    /// <summary>
    /// View Settings for functions
    /// </summary>
    public class FunctionViewSettings : AbstractViewSettings
    {
        #region Private Fields

        /// <summary>
        /// Column choices offered under the details branch of the chooser tree. Their names must
        /// match the case labels in FillGrid, RowIsNotFiltered and UpdateObject, because cells are
        /// chosen by name. Fault Group Message is the only editable entry here, and it uses a
        /// True/False combo box whose items carry the bool values true and false.
        /// </summary>
        private static readonly GridContextItem[] _functionDetails =
        {
            new GridContextItem ("Object", GridDataType.String,  ContextItemType.ItemDetails, readOnly: true),
            new GridContextItem ("Context", GridDataType.String,  ContextItemType.ItemDetails, readOnly: true),
            new GridContextItem ("Distribution", GridDataType.String,  ContextItemType.ItemDetails, readOnly: true),
            new GridContextItem("Fault Group Message", GridDataType.Boolean,  ContextItemType.ItemDetails, readOnly: false, Draw.Colors.GreenYellow.ToSKColor(), new ComboBoxGridItem[]
            {
                new ComboBoxGridItem("True", true, Draw.Colors.GreenYellow.ToSKColor()),
                new ComboBoxGridItem("False", false, Draw.Colors.LightBlue.ToSKColor())
            },
            typeof(bool)),
            new GridContextItem ("Relative Failure Probability", GridDataType.Reliability, ContextItemType.ItemDetails,  readOnly: true, Draw.Colors.NavajoWhite.ToSKColor())
        };

        private static readonly GridContextItem[] _functionRelationships =
        {
            new GridContextItem ("Failure Modes", GridDataType.String,  ContextItemType.ItemDetails,  readOnly: true),
            new GridContextItem ("Aspects", GridDataType.String,  ContextItemType.ItemDetails,  readOnly: false),
            new GridContextItem ("Dependent Ports", GridDataType.String,  ContextItemType.ItemDetails,  readOnly: true),
            new GridContextItem ("Parent Functions", GridDataType.String,  ContextItemType.ItemDetails,  readOnly: true),
        };

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Identifies these settings as the ones for grids whose rows are functions.
        /// </summary>
        public override GridContentsType ContentsType => GridContentsType.Functions;

        /// <summary>
        /// Returns the shared static array itself, so TreeControlAfterCheck works on the same
        /// GridContextItem instances that FillViewControlTree hands to UpdateNode.
        /// </summary>
        public static GridContextItem[] FunctionDetails
        {
            get => _functionDetails;
        }

        public static GridContextItem[] FunctionRelationships
        {
            get => _functionRelationships;
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Fills the view setting tree for "Function" objects
        /// </summary>
        /// <param name="rootList"></param>
        /// <param name="diagnostic"></param>
        /// <param name="contentTypes"></param>
        public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
        {
            // Without a diagnostic or a design nothing is added, and rootList is left as it was
            // passed in.
            if (diagnostic == null)
            {
                return;
            }

            ProjectData? design = diagnostic.Design;
            if (design == null)
            {
                return;
            }

            // Each group node is added to rootList before UpdateNode fills it from its static
            // column array. These node names are the keys TreeControlAfterCheck switches on, so
            // renaming one here needs the same change there.
            GridViewTreeNode outputFunctionDetails = new()
            {
                Name = "Output Function Details",
            };

            rootList.Add(outputFunctionDetails);

            UpdateNode(outputFunctionDetails, _functionDetails);

            GridViewTreeNode functionRelationships = new()
            {
                Name = "Output Function Relationships"
            };

            rootList.Add(functionRelationships);

            UpdateNode(functionRelationships, _functionRelationships);

            // The attributes branch is created only when the design defines at least one function
            // attribute. With zero attributes the tree gets just the details and relationships
            // branches.
            if (design != null && design.FunctionAttributes.Count > 0)
            {
                GridViewTreeNode outputFunctionAttributes = new()
                {
                    Name = "Output Function Attributes"
                };

                rootList.Add(outputFunctionAttributes);

                UpdateAttributesNode(outputFunctionAttributes, design.FunctionAttributes);
            }
        }

        /// <summary>
        /// Handles the checking of a check box on the tree control
        /// </summary>
        /// <param name="node"></param>
        /// <param name="diagnostic"></param>
        public override void TreeControlAfterCheck(GridViewTreeNode? node, WorkbenchDiagnostic? diagnostic)
        {
            // A missing diagnostic, design or node makes the check do nothing, and SelectedColumns
            // is left unchanged.
            if (diagnostic == null)
            {
                return;
            }

            ProjectData? design = diagnostic.Design;
            if (design == null)
            {
                return;
            }

            if (node == null)
            {
                return;
            }

            // Group nodes are told apart from leaf nodes by their name alone. Any node whose name
            // is not one of the three branch names is treated as a single column.
            switch (node.Name)
            {
                case "Output Function Details":
                {
                    // Passes the branch node and the same static array that FillViewControlTree
                    // gave to UpdateNode, so the branch and its column list come from one source.
                    AddRemoveChildren(node, FunctionDetails);
                    break;
                }

                case "Output Function Relationships":
                {
                    AddRemoveChildren(node, FunctionRelationships);
                    break;
                }

                case "Output Function Attributes":
                {
                    // Builds a new list from the design's attributes, so the list handed to
                    // AddAttributeChildren is a separate List object from
                    // design.FunctionAttributes.
                    List<ValueTemplate> functionAttributes = new();

                    // The design's function attributes are offered under this branch.
                    foreach (ValueTemplate attribute in design.FunctionAttributes)
                    {
                        functionAttributes.Add(attribute);
                    }

                    AddAttributeChildren(node, functionAttributes, design);
                    break;
                }

                default:
                {
                    // A leaf node carries its column in Item, and nodes without one are ignored. A
                    // checked leaf adds that column to SelectedColumns and an unchecked leaf
                    // removes it. FillGrid then walks SelectedColumns to build each row.
                    GridContextItem? contextItem = node.Item;
                    if (contextItem == null)
                    {
                        break;
                    }

                    if (node.IsChecked)
                    {
                        SelectedColumns.Add(contextItem);
                    }
                    else
                    {
                        SelectedColumns.Remove(contextItem);
                    }

                    break;
                }
            }
        }

        #region Event Handlers

        /// <summary>
        /// Puts the abbreviation column at index 0, ahead of the columns that BuildGridColumns
        /// adds. FillGrid reads the header for selected column c at grid index c + 1, so this
        /// column has to stay first. Its Tag name matches the case labels in UpdateObject and
        /// RowIsNotFiltered, and the TwoWay binding on Values[0] sends edits back through the row.
        /// </summary>
        public override void InitializeGrid(DataGrid gridView)
        {
            DataGridTextColumn funcAbbrevColumn = new()
            {
                Header = "Output Function Abbreviation",
                IsReadOnly = false,
                MinWidth = 200,
                Tag = new GridContextItem("Output Function Abbreviation", GridDataType.String, ContextItemType.ItemDetails, readOnly: false, Draw.Colors.NavajoWhite.ToSKColor())
                {
                    MinimumColumnWidth = 200,
                },
                Binding = new Binding("Values[0]") { Mode = BindingMode.TwoWay }
            };

            gridView.Columns.Add(funcAbbrevColumn);

            BuildGridColumns(gridView);
        }

        public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic? diagnostic, string? filter)
        {
            // Without a diagnostic or a design, the grid is left untouched and PreFill is not
            // called.
            if (diagnostic == null)
            {
                return;
            }

            ProjectData? design = diagnostic?.Design;
            if (design == null)
            {
                return;
            }

            // PreFill returns the selected row index and the first column; the first column is the one
            // the filter is tested against for every row.
            PreFill(gridView, out int selectedIndex, out GridContextItem firstColumn);

            // Functions found below are added to the selection's function collection. The Contains
            // test before every Add keeps each function there at most once. Rows are built from
            // this whole collection, so anything it already held before this call also becomes a
            // row.
            SelectedFunctionCollection selectedFunctions = selectedObjects.Functions;

            // In hierarchy mode, every item and I/O object whose HierID equals the ParentID of the
            // current hierarchy object contributes its functions.
            if (selectedObjects.HierDataIsSelected)
            {
                foreach (Item item in design.Items)
                {
                    if (item.HierID == selectedObjects.CurrentHierDataObject?.ParentID)
                    {
                        // An item with more than one object is searched through the function IDs
                        // listed on its objects' ports. An item with one object or none uses its
                        // own Functions list instead. IDs that design.Functions.Find cannot
                        // resolve are skipped.
                        if (item.Objects.Count > 1)
                        {
                            foreach (ItemObject itemObject in item.Objects)
                            {
                                foreach (Port port in itemObject.Ports)
                                {
                                    foreach (int functionID in port.FunctionIDs)
                                    {
                                        Function? function = design.Functions.Find(functionID);

                                        if (function != null)
                                        {
                                            if (!selectedFunctions.Contains(function))
                                            {
                                                selectedFunctions.Add(function);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Entries are null-checked because this loop takes the list's elements
                            // as nullable Functions.
                            foreach (Function? function in item.Functions)
                            {
                                if (function != null)
                                {
                                    if (!selectedFunctions.Contains(function))
                                    {
                                        selectedFunctions.Add(function);
                                    }
                                }
                            }
                        }
                    }
                }

                // I/O objects at the same hierarchy level add the functions referenced by their
                // ports' IDs.
                foreach (IoObject ioObject in design.IoObjects)
                {
                    if (ioObject.HierID == selectedObjects.CurrentHierDataObject?.ParentID)
                    {
                        foreach (Port port in ioObject.Ports)
                        {
                            foreach (int functionID in port.FunctionIDs)
                            {
                                Function? function = design.Functions.Find(functionID);

                                if (function != null)
                                {
                                    if (!selectedFunctions.Contains(function))
                                    {
                                        selectedFunctions.Add(function);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The All flags use the same HierID match as hierarchy mode. An assembly passes only
            // when AllAssemblies is set, and any other item passes only when AllComponents is set.
            // For example, with only AllComponents set, every assembly reaches the continue and is
            // skipped.
            if (selectedObjects.AllComponents || selectedObjects.AllAssemblies)
            {
                foreach (Item item in design.Items)
                {
                    if (item.HierID == selectedObjects.CurrentHierDataObject?.ParentID)
                    {
                        if (item.IsAssembly)
                        {
                            if (!selectedObjects.AllAssemblies)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (!selectedObjects.AllComponents)
                            {
                                continue;
                            }
                        }

                        // Uses the same split as hierarchy mode: port function IDs for items with
                        // several objects, the item's own Functions list otherwise.
                        if (item.Objects.Count > 1)
                        {
                            foreach (ItemObject itemObject in item.Objects)
                            {
                                foreach (Port port in itemObject.Ports)
                                {
                                    foreach (int functionID in port.FunctionIDs)
                                    {
                                        Function? function = design.Functions.Find(functionID);

                                        if (function != null)
                                        {
                                            if (!selectedFunctions.Contains(function))
                                            {
                                                selectedFunctions.Add(function);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (Function? function in item.Functions)
                            {
                                if (function != null)
                                {
                                    if (!selectedFunctions.Contains(function))
                                    {
                                        selectedFunctions.Add(function);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // AllIoObjects adds the port-linked functions of I/O objects at the current hierarchy
            // level. It can run together with the item branch above, and duplicates are still
            // blocked by the Contains test.
            if (selectedObjects.AllIoObjects)
            {
                foreach (IoObject ioObject in design.IoObjects)
                {
                    if (ioObject.HierID == selectedObjects.CurrentHierDataObject?.ParentID)
                    {
                        foreach (Port port in ioObject.Ports)
                        {
                            foreach (int functionID in port.FunctionIDs)
                            {
                                Function? function = design.Functions.Find(functionID);

                                if (function != null)
                                {
                                    if (!selectedFunctions.Contains(function))
                                    {
                                        selectedFunctions.Add(function);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Explicitly selected objects are used only when none of the three All flags is set.
            // An Item adds its Functions list, an ItemObject adds the functions resolved from its
            // FunctionIDs, and any other design object adds nothing.
            if (!selectedObjects.AllComponents && !selectedObjects.AllAssemblies && !selectedObjects.AllIoObjects)
            {
                foreach (DesignObject designObject in selectedObjects.Objects)
                {
                    if (designObject is IItemObject iItemObject)
                    {
                        if (iItemObject is Item item)
                        {
                            foreach (Function function in item.Functions)
                            {
                                if (!selectedFunctions.Contains(function))
                                {
                                    selectedFunctions.Add(function);
                                }
                            }
                        }
                        else if (iItemObject is ItemObject itemObject)
                        {
                            foreach (int functionID in itemObject.FunctionIDs)
                            {
                                Function? function = design.Functions.Find(functionID);

                                if (function != null)
                                {
                                    if (!selectedFunctions.Contains(function))
                                    {
                                        selectedFunctions.Add(function);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A selected port brings in every function of the Item or ItemObject that owns it, not
            // only the functions listed on that port.
            if (selectedObjects.Ports.Count > 0)
            {
                foreach (Port port in selectedObjects.Ports)
                {
                    // A port whose parent is neither an Item nor an ItemObject adds nothing.
                    if (port.ParentObject is IItemObject iItemObject)
                    {
                        if (iItemObject is Item item)
                        {
                            foreach (Function function in item.Functions)
                            {
                                if (!selectedFunctions.Contains(function))
                                {
                                    selectedFunctions.Add(function);
                                }
                            }
                        }
                        else if (iItemObject is ItemObject itemObject)
                        {
                            foreach (int functionID in itemObject.FunctionIDs)
                            {
                                Function? function = design.Functions.Find(functionID);

                                if (function != null)
                                {
                                    if (!selectedFunctions.Contains(function))
                                    {
                                        selectedFunctions.Add(function);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The count is read once, after all gathering is done. With zero functions the method
            // ends after PreFill and PostFillAndSelect is not called.
            int count = selectedFunctions.Count;

            if (count > 0)
            {
                int columnCount = SelectedColumns.Count;
                // The lists are sized for every gathered function, although functions that the
                // filter rejects add no row.
                List<object[]> cellValues = new(count);
                List<bool[]> cellFlags = new(count);
                List<object> objectList = new(count);

                for (int i = 0; i < count; ++i)
                {
                    // Rows follow the collection's order: functions already in the collection come
                    // first, then functions in the order they were gathered above.
                    Function function = selectedFunctions[i];

                    // The filter is tested only against the firstColumn returned by PreFill. A
                    // rejected function gets neither a values array nor an objectList entry, so
                    // cellValues and objectList stay index-aligned.
                    if (RowIsNotFiltered(function, filter, firstColumn, diagnostic))
                    {
                        objectList.Add(function);

                        // Row layout: index 0 holds the Function, index 1 its name, and selected
                        // column c goes to index c + 2. With three selected columns, for example,
                        // the array has five slots and column c = 2 lands in slot 4. A cell whose
                        // column matches no case below stays null.
                        object[] values = new object[SelectedColumns.Count + 2];
                        // rowFlags is never put into the cellFlags list, so cellFlags stays empty when it
                        // reaches PostFillAndSelect.
                        bool[] rowFlags = new bool[SelectedColumns.Count];

                        values[0] = function;
                        values[1] = function.Name;

                        for (int c = 0; c < columnCount; ++c)
                        {
                            rowFlags[c] = true;

                            // The cell content is chosen by the grid column's header at c + 1,
                            // which skips the abbreviation column at index 0. It is not chosen by
                            // the selected item's name. A missing header becomes an empty string
                            // and matches no case.
                            string name = gridView.Columns[c + 1].Header?.ToString() ?? string.Empty;

                            GridContextItem item = SelectedColumns[c];
                            string column = item.ColumnName;

                            switch (item.ItemType)
                            {
                                case ContextItemType.ItemDetails:
                                {
                                    switch (name)
                                    {
                                        case "Object":
                                        {
                                            // Object and Context show an empty string when the
                                            // function has no parent item object.
                                            values[c + 2] = function.ParentItemObject?.Name ?? string.Empty;
                                            break;
                                        }

                                        case "Context":
                                        {
                                            values[c + 2] = function.ParentItemObject?.GetContext() ?? string.Empty;
                                            break;
                                        }

                                        case "Distribution":
                                        {
                                            // A null distribution shows as an empty string rather
                                            // than null.
                                            if (function.Distribution != null)
                                            {
                                                values[c + 2] = function.Distribution?.ToString() ?? string.Empty;
                                            }
                                            else
                                            {
                                                values[c + 2] = string.Empty;
                                            }

                                            break;
                                        }

                                        case "Fault Group Message":
                                        {
                                            // Stored as a bool, not as text, unlike the other
                                            // detail cells.
                                            values[c + 2] = function.FaultGroupMessage;
                                            break;
                                        }

                                        case "Relative Failure Probability":
                                        {
                                            // Formatted with at most twelve decimals and no
                                            // trailing zeros, so 0.125 shows as 0.125 and 2.0
                                            // shows as 2.
                                            values[c + 2] = $"{function.RelativeFailProb:0.############}";
                                            break;
                                        }

                                        case "Aspects":        // other items
                                        {
                                            // Aspect names are joined with CR LF in their stored
                                            // order. The StringBuilder itself, not a string, is
                                            // placed in the cell.
                                            StringBuilder sb = new();

                                            foreach (ItemAspect aspect in function.Aspects)
                                            {
                                                if (sb.Length > 0)
                                                {
                                                    sb.Append("\r\n");
                                                }

                                                sb.Append(aspect.Name);
                                            }

                                            values[c + 2] = sb;
                                            break;
                                        }

                                        case "Failure Modes":        // other items
                                        {
                                            StringBuilder sb = new();
                                            List<FailureMode> failureModes = new();

                                            // IDs are resolved in design.FailureModes, and unknown
                                            // ones are dropped. The names are then sorted with
                                            // PartialCompare before joining, so the display order
                                            // does not depend on the ID order. An empty result
                                            // leaves an empty cell, unlike the two cases below.
                                            foreach (int id in function.FailureMode_IDs)
                                            {
                                                FailureMode? failureMode = design.FailureModes.Find(id);
                                                if (failureMode != null)
                                                {
                                                    failureModes.Add(failureMode);
                                                }
                                            }

                                            failureModes.Sort((FailureMode f1, FailureMode f2) =>
                                            {
                                                return f1.Name.PartialCompare(f2.Name);
                                            });

                                            foreach (FailureMode failureMode in failureModes)
                                            {
                                                if (sb.Length > 0)
                                                {
                                                    sb.Append("\r\n");
                                                }

                                                sb.Append(failureMode.Name);
                                            }

                                            values[c + 2] = sb;
                                            break;
                                        }

                                        case "Dependent Ports":        // other items
                                        {
                                            StringBuilder sb = new();
                                            Item? parentItem = null;

                                            if (function.ParentItemObject is ItemObject)
                                            {
                                                parentItem = function.ParentItemObject.ParentItemObject as Item;
                                            }
                                            else
                                            {
                                                parentItem = function.ParentItemObject as Item;
                                            }

                                            if (parentItem != null)
                                            {
                                                List<Port> depPorts = new();

                                                foreach (DepPortID id in function.DepPortIDs)
                                                {
                                                    Port? destPort = parentItem.Ports.Find(id.DependencyPortID);

                                                    if (destPort != null)
                                                    {
                                                        depPorts.Add(destPort);
                                                    }
                                                }

                                                // Ports are sorted by name with PartialCompare, the
                                                // same ordering used for failure modes and parent
                                                // functions.
                                                depPorts.Sort((Port p1, Port p2) =>
                                                {
                                                    return p1.Name.PartialCompare(p2.Name);
                                                });

                                                foreach (Port port in depPorts)
                                                {
                                                    if (sb.Length > 0)
                                                    {
                                                        sb.Append("\r\n");
                                                    }

                                                    sb.Append(port.Name);
                                                }
                                            }

                                            if (sb.Length == 0)
                                            {
                                                sb.Append("<none>");
                                            }

                                            values[c + 2] = sb;
                                            break;
                                        }

                                        case "Parent Functions":        // other items
                                        {
                                            StringBuilder sb = new();
                                            List<string> parentFunctions = new();

                                            // Each parent appears as owner name, colon, function
                                            // name. A parent with no owner shows as ":Name",
                                            // because concatenating a null string adds nothing.
                                            // Unknown parent IDs are dropped before sorting.
                                            foreach (int id in function.Parent_IDs)
                                            {
                                                Function? parentFunction = design.Functions.Find(id);
                                                if (parentFunction != null)
                                                {
                                                    parentFunctions.Add(parentFunction.ParentItemObject?.Name + ":" + parentFunction.Name);
                                                }
                                            }

                                            parentFunctions.Sort((string s1, string s2) =>
                                            {
                                                return s1.PartialCompare(s2);
                                            });

                                            foreach (string parentFunction in parentFunctions)
                                            {
                                                if (sb.Length > 0)
                                                {
                                                    sb.Append("\r\n");
                                                }

                                                sb.Append(parentFunction);
                                            }

                                            if (sb.Length == 0)
                                            {
                                                sb.Append("<none>");
                                            }

                                            values[c + 2] = sb;
                                            break;
                                        }
                                    }

                                    break;
                                }

                                case ContextItemType.Attribute:
                                {
                                    // Attribute cells are looked up by header name. If the
                                    // function has no such attribute the cell stays null, and an
                                    // attribute that has no value shows an empty string.
                                    var attribute = function.Attributes.FindAttibuteByName(name);

                                    if (attribute != null)
                                    {
                                        values[c + 2] = attribute.Value?.AttrValue ?? string.Empty;
                                    }

                                    break;
                                }
                            }
                        }

                        cellValues.Add(values);
                    }
                }

                // Hands the rows and their Function objects, in matching order, to the base class
                // together with the firstColumn and selectedIndex that PreFill returned.
                PostFillAndSelect(gridView, cellValues, objectList, firstColumn, selectedIndex, cellFlags);
            }
        }

        /// <summary>
        /// Returns whether the specified row of the grid should not be filtered,
        /// based on the specified contents of the filter drop-down box
        /// </summary>
        /// <param name="rowobject"></param>
        /// <param name="filter"></param>
        /// <param name="item"></param>
        /// <param name="diagnostic"></param>
        /// <returns></returns>
        public override bool RowIsNotFiltered(object rowobject, string? filter, GridContextItem? item, WorkbenchDiagnostic? diagnostic)
        {
            // Returns true to keep a row. A missing diagnostic or column, a blank or whitespace
            // filter, or a row that is not a Function all keep the row, so the filter can hide
            // only Function rows.
            if (diagnostic == null)
            {
                return true;
            }

            if (item == null)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(filter))
            {
                return true;
            }

            // The filter is lower-cased, but most cases below compare with
            // CurrentCultureIgnoreCase anyway. Only Aspects depends on the lower-casing, because
            // it lower-cases its own text and then uses a case-sensitive Contains.
            string currentStr = filter.ToLower();

            string columnName = item.ColumnName;

            if (rowobject is not Function function)
            {
                return true;
            }

            switch (item.ItemType)
            {
                case ContextItemType.ItemDetails:
                {
                    // Columns are matched here by ColumnName, while FillGrid matches cells by
                    // header text. For Object, Context, Distribution and Aspects, a missing or
                    // blank value hides the row whenever a filter is active.
                    switch (columnName)
                    {
                        case "Output Function Abbreviation":
                        {
                            return function.Name.Contains(currentStr, StringComparison.CurrentCultureIgnoreCase);
                        }

                        case "Object":
                        {
                            if (function.ParentItemObject != null)
                            {
                                if (function.ParentItemObject.Name is string objectName && !string.IsNullOrWhiteSpace(objectName))
                                {
                                    return objectName.Contains(currentStr, StringComparison.CurrentCultureIgnoreCase);
                                }
                            }

                            return false;
                        }

                        case "Context":
                        {
                            if (function.ParentItemObject != null)
                            {
                                if (function.ParentItemObject.GetContext() is string context && !string.IsNullOrWhiteSpace(context))
                                {
                                    return context.Contains(currentStr, StringComparison.CurrentCultureIgnoreCase);
                                }
                            }

                            return false;
                        }

                        case "Distribution":
                        {
                            if (function.Distribution != null)
                            {
                                if (function.Distribution?.ToString() is string distribution && !string.IsNullOrWhiteSpace(distribution))
                                {
                                    return distribution.Contains(currentStr, StringComparison.CurrentCultureIgnoreCase);
                                }
                            }

                            return false;
                        }

                        case "Fault Group Message":
                        {
                            // The flag is matched as the text True or False, so the filter "tru"
                            // keeps rows whose flag is set.
                            string? faultGroupMessage = function.FaultGroupMessage.ToString();

                            return !string.IsNullOrWhiteSpace(faultGroupMessage) && faultGroupMessage.Contains(currentStr, StringComparison.CurrentCultureIgnoreCase);
                        }

                        case "Relative Failure Probability":
                        {
                            // The probability is matched against the default string form of the
                            // double, not the format string that FillGrid uses for display.
                            string? probability = function.RelativeFailProb.ToString();

                            return !string.IsNullOrWhiteSpace(probability) && probability.Contains(currentStr, StringComparison.CurrentCultureIgnoreCase);
                        }

                        case "Aspects":
                        {
                            // Rebuilds the same CR LF-joined aspect text that FillGrid displays,
                            // lower-cases it, and tests it against the lower-cased filter with the
                            // ordinal, case-sensitive string Contains.
                            StringBuilder sb = new();

                            foreach (ItemAspect aspect in function.Aspects)
                            {
                                if (sb.Length > 0)
                                {
                                    sb.Append("\r\n");
                                }

                                sb.Append(aspect.Name);
                            }

                            var aspects = sb.ToString().ToLower();

                            if (!string.IsNullOrWhiteSpace(aspects))
                            {
                                return aspects.Contains(currentStr);
                            }

                            return false;
                        }

                        // All other detail columns, including Failure Modes, Dependent Ports and
                        // Parent Functions, never hide a row.
                        default:
                        {
                            return true;
                        }
                    }
                }

                case ContextItemType.Attribute:
                {
                    // Attribute columns are looked up by ColumnName. A missing attribute, or one
                    // with a blank value, hides the row.
                    Attr? attrValue = function.Attributes.FindAttibuteByName(item.ColumnName);
                    if (attrValue != null)
                    {
                        string? value = attrValue.Value?.AttrValue?.ToString();

                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            return value.Contains(currentStr, StringComparison.CurrentCultureIgnoreCase);
                        }
                    }

                    return false;
                }

                // Column types other than details and attributes keep every row.
                default:
                {
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes an edit from the grid into the Function and can set design.UpdateRequired. Edits
        /// to detail columns that have no case here, such as Object or Distribution, are dropped
        /// without an error.
        /// </summary>
        public override void UpdateObject(DynamicRow row, object? selectedObject, GridContextItem? contextItem, object? value, WorkbenchDiagnostic? diagnostic)
        {
            if (diagnostic == null)
            {
                return;
            }

            ProjectData? design = diagnostic.Design;
            if (design == null)
            {
                return;
            }

            if (contextItem == null)
            {
                return;
            }

            // Calls for anything other than a Function are ignored, as are calls without a design
            // or context item.
            if (selectedObject is not Function function)
            {
                return;
            }

            switch (contextItem.ItemType)
            {
                case ContextItemType.ItemDetails:
                {
                    string columnName = contextItem.ColumnName;

                    switch (columnName)
                    {
                        case "Output Function Abbreviation":
                        {
                            // A value that is not a string leaves the name unchanged. Any string,
                            // including an empty one, replaces the name.
                            if (value is string strValue)
                            {
                                function.Name = strValue;

                                if (design != null)
                                {
                                    design.UpdateRequired = true;
                                }
                            }

                            break;
                        }

                        case "Fault Group Message":
                        {
                            // A bool value or a parsed string changes the flag and marks the
                            // design as changed. The probability case below marks it only for a
                            // parsed string.
                            if (value is bool b)
                            {
                                function.FaultGroupMessage = b;
                                if (design != null)
                                {
                                    design.UpdateRequired = true;
                                }
                            }
                            else if (value is string str && bool.TryParse(str, out bool val))
                            {
                                function.FaultGroupMessage = val;
                                if (design != null)
                                {
                                    design.UpdateRequired = true;
                                }
                            }

                            break;
                        }

                        case "Relative Failure Probability":
                        {
                            // A string that cannot be parsed leaves the probability unchanged.
                            // double.TryParse without a format provider uses the current culture,
                            // so the decimal separator it expects follows that culture.
                            if (value is double dbValue)
                            {
                                function.RelativeFailProb = dbValue;
                            }
                            else if (value is string strValue && double.TryParse(strValue, out double val))
                            {
                                function.RelativeFailProb = val;
                                if (design != null)
                                {
                                    design.UpdateRequired = true;
                                }
                            }

                            break;
                        }
                    }

                    break;
                }

                case ContextItemType.Attribute:
                {
                    // Attribute edits are passed to the inherited UpdateAttribute together with
                    // the design.
                    UpdateAttribute(contextItem, function.Attributes, value, design);
                    break;
                }

                default:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Takes the same inputs as UpdateObject but, for detail columns, writes the converted
        /// value only into the displayed DynamicRow under the column name. The Function is not
        /// changed for those columns.
        /// </summary>
        public override void UpdateCell(DynamicRow dynamicRow, object? selectedObject, GridContextItem? contextItem, object? value, WorkbenchDiagnostic? diagnostic)
        {
            if (diagnostic == null)
            {
                return;
            }

            ProjectData? design = diagnostic.Design;
            if (design == null)
            {
                return;
            }

            if (contextItem == null)
            {
                return;
            }

            if (selectedObject is not Function function)
            {
                return;
            }

            switch (contextItem.ItemType)
            {
                case ContextItemType.ItemDetails:
                {
                    string columnName = contextItem.ColumnName;

                    switch (columnName)
                    {
                        case "Output Function Abbreviation":
                        {
                            if (value is string strValue)
                            {
                                dynamicRow.UpdateValue(columnName, strValue);
                            }

                            break;
                        }

                        case "Fault Group Message":
                        {
                            // Uses the same conversions as UpdateObject: a bool, or a string that
                            // bool.TryParse accepts. Anything else leaves the row unchanged.
                            if (value is bool b)
                            {
                                dynamicRow.UpdateValue(columnName, b);
                            }
                            else if (value is string str && bool.TryParse(str, out bool val))
                            {
                                dynamicRow.UpdateValue(columnName, val);
                            }

                            break;
                        }

                        case "Relative Failure Probability":
                        {
                            // A double is stored as it is, and a string only if double.TryParse
                            // accepts it. The row cell then holds a double rather than the
                            // formatted text that FillGrid built.
                            if (value is double dbValue)
                            {
                                dynamicRow.UpdateValue(columnName, dbValue);
                            }
                            else if (value is string strValue && double.TryParse(strValue, out double val))
                            {
                                dynamicRow.UpdateValue(columnName, val);
                            }

                            break;
                        }
                    }

                    break;
                }

                // Attribute columns are the exception. UpdateAttribute changes the Function here
                // too, and the row then shows the attribute's stored value, read back by name, so
                // the cell matches what was kept rather than the raw input. If the attribute is
                // not found, the row is left as it was.
                case ContextItemType.Attribute:
                {
                    UpdateAttribute(contextItem, function.Attributes, value, design);
                    var attribute = function.Attributes.FindAttibuteByName(contextItem.ColumnName);
                    if (attribute != null)
                    {
                        dynamicRow.UpdateValue(contextItem.ColumnName, attribute.Value?.AttrValue);
                    }

                    break;
                }

                default:
                {
                    break;
                }
            }
        }
        #endregion Event Handlers

        #endregion Public Methods
    }
}
