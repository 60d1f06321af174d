/*
 * Lets a data grid show and edit per-test details of a diagnostic's design: each row is one
 * TestDetails object and each column is one entry chosen from two fixed column lists or from the
 * design's test attributes. FillViewControlTree builds the column-picker tree, and
 * TreeControlAfterCheck turns checked leaves into entries of the shared SelectedColumns list.
 * InitializeGrid adds a fixed name column before the selected ones, and FillGrid builds one value
 * array per test that passes RowIsNotFiltered. Edits come back through UpdateObject, which writes
 * the model, and UpdateCell, which refreshes the displayed row. Columns are recognised everywhere
 * by their name text, so the names in the arrays, the tree and every switch must match exactly.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project;
using EVRALIX.Project.Info;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Defaults;
using SkiaSharp;

namespace EVRALIX.Controls.GridView.ViewSettings
{
    /// <summary>
    /// Holds no instance fields; all state used here is the static column arrays, SelectedColumns
    /// and the objects passed in. Renaming a column in either array needs the same rename in
    /// FillGrid, RowIsNotFiltered, UpdateObject and UpdateCell, because each matches columns by
    /// string.
    /// </summary>
    public class TestDetailsViewSettings : AbstractViewSettings
    {
        #region Meta Properties

        /// <summary>
        /// Identifies this settings object as the one for the test-details grid contents.
        /// </summary>
        public override GridContentsType ContentsType => GridContentsType.TestsDetails;
        #endregion

        #region Test Details

        /// <summary>
        /// Exposes the static array itself, so any change made through it (such as the combo box
        /// lists FillGrid rebuilds) is seen by every user of the class.
        /// </summary>
        public static GridContextItem[] TestDetails => _testDetails;

        /// <summary>
        /// Seven entries in a fixed order: Default Name, Info Design, Test Type, Tree Test Type,
        /// Screen Layout, Description, Prompt. The static constructor patches entries 1 and 4 by
        /// position, so inserting or reordering items moves those patches onto the wrong column.
        /// Test Type and Tree Test Type carry identical combo lists that pair each TestType value
        /// with a display text and a colour.
        /// </summary>
        private static readonly GridContextItem[] _testDetails =
        [
            new GridContextItem(
                "Default Name",
                GridDataType.Boolean,
                ContextItemType.ItemDetails,
                false,
                Colors.PaleGreen.ToSKColor(),
                [
                    new ComboBoxGridItem("True", true, Colors.PaleGreen.ToSKColor()),
                    new ComboBoxGridItem("False", false, Colors.LightCoral.ToSKColor()) 
                ],
                typeof(bool)
                ),
            new GridContextItem(
                "Info Design", 
                GridDataType.String, 
                ContextItemType.ItemDetails, 
                false),
            new GridContextItem(
                "Test Type", 
                GridDataType.Enum, 
                ContextItemType.ItemDetails, 
                true, 
                new SKColor(245,245,245), 
                [
                    new ComboBoxGridItem("BIT Test", TestType.BIT, Colors.PaleGreen.ToSKColor()), 
                    new ComboBoxGridItem("Diagnostic Procedure Test", TestType.DiagnosticProc, Colors.PowderBlue.ToSKColor()), 
                    new ComboBoxGridItem("Effect Test", TestType.Effect, Colors.Aqua.ToSKColor()), 
                    new ComboBoxGridItem("Group Test", TestType.Group, Colors.Gainsboro.ToSKColor()), 
                    new ComboBoxGridItem("Hierarchical Test", TestType.Hierarchical, Colors.LightGreen.ToSKColor()), 
                    new ComboBoxGridItem("Inspection Test", TestType.Inspection, Colors.DarkGray.ToSKColor()), 
                    new ComboBoxGridItem("Template Based Test", TestType.TemplateBased, Colors.Crimson.ToSKColor()), 
                    new ComboBoxGridItem("Operational Test", TestType.Operational, Colors.LightPink.ToSKColor()), 
                    new ComboBoxGridItem("Probe Test", TestType.Probe, Colors.OliveDrab.ToSKColor()), 
                    new ComboBoxGridItem("Signature Test", TestType.Signature, Colors.LightCoral.ToSKColor()), 
                    new ComboBoxGridItem("User Initiated Test", TestType.UserInitiated, Colors.LightSkyBlue.ToSKColor()), 
                    new ComboBoxGridItem("Unspecified Test", TestType.Unspecified, Colors.Silver.ToSKColor())
                ],
                typeof(TestType)
                ),
            new GridContextItem(
                "Tree Test Type", 
                GridDataType.Enum, 
                ContextItemType.ItemDetails, 
                true,
                new SKColor(245,245,245), 
                [ 
                    new ComboBoxGridItem("BIT Test", TestType.BIT, Colors.PaleGreen.ToSKColor()), 
                    new ComboBoxGridItem("Diagnostic Procedure Test", 
                        TestType.DiagnosticProc, 
                        Colors.PowderBlue.ToSKColor()),
                    new ComboBoxGridItem("Effect Test", TestType.Effect, Colors.Aqua.ToSKColor()), 
                    new ComboBoxGridItem("Group Test", TestType.Group, Colors.Gainsboro.ToSKColor()), 
                    new ComboBoxGridItem("Hierarchical Test", TestType.Hierarchical, Colors.LightGreen.ToSKColor()),
                    new ComboBoxGridItem("Inspection Test", TestType.Inspection, Colors.DarkGray.ToSKColor()), 
                    new ComboBoxGridItem("Template Based Test", 
                        TestType.TemplateBased, 
                        Colors.Crimson.ToSKColor()), 
                    new ComboBoxGridItem("Operational Test", TestType.Operational, Colors.LightPink.ToSKColor()), 
                    new ComboBoxGridItem("Probe Test", TestType.Probe, Colors.OliveDrab.ToSKColor()), 
                    new ComboBoxGridItem("Signature Test", TestType.Signature, Colors.LightCoral.ToSKColor()), 
                    new ComboBoxGridItem("User Initiated Test", TestType.UserInitiated, Colors.LightSkyBlue.ToSKColor()), 
                    new ComboBoxGridItem("Unspecified Test", TestType.Unspecified, Colors.Silver.ToSKColor())
                ],
                typeof(TestType)
                ),
            new GridContextItem(
                "Screen Layout", 
                GridDataType.Enum, 
                ContextItemType.ItemDetails, 
                false,
                Colors.PowderBlue.ToSKColor()
                ),
            new GridContextItem(
                "Description", 
                GridDataType.String, 
                ContextItemType.ItemDetails, 
                false,
                Colors.PowderBlue.ToSKColor(),
                500),
            new GridContextItem(
                "Prompt", 
                GridDataType.String,
                ContextItemType.ItemDetails,
                false,
                Colors.PowderBlue.ToSKColor(),
                500)
        ];

        #endregion
        #region Test Guided Troubleshooting

        /// <summary>
        /// Like TestDetails, this returns the shared static array rather than a copy.
        /// </summary>
        public static GridContextItem[] GuidedTroubleshootingDetails => _guidedTroubleshootingDetails;

        /// <summary>
        /// Eleven entries: Description Panel, Test Behavior, Retest Behavior, Parameter Behavior,
        /// Button Icon, then text, text colour and icon file for each of the two buttons. The
        /// static constructor adds display converters to entries 0 to 4 by position, so the first
        /// five must keep this order.
        /// </summary>
        private static readonly GridContextItem[] _guidedTroubleshootingDetails =
        [
            new GridContextItem(
                "Description Panel",
                GridDataType.Enum,
                ContextItemType.ItemDetails,
                false,
                Colors.PowderBlue.ToSKColor(),
                [
                    new ComboBoxGridItem(
                        "Default",
                        GuidedTroubleshootingDescriptionType.Default
                    ),
                    new ComboBoxGridItem(
                        "Info Panel",
                        GuidedTroubleshootingDescriptionType.InfoPanel
                    ),
                    new ComboBoxGridItem(
                        "Inherited",
                        GuidedTroubleshootingDescriptionType.Inherited
                    ),
                ],
                typeof(GuidedTroubleshootingDescriptionType)),
            new GridContextItem(
                "Test Behavior",
                GridDataType.Enum,
                ContextItemType.ItemDetails,
                false,
                Colors.PowderBlue.ToSKColor(),
                [
                    new ComboBoxGridItem("Normal", TestBehavior.Normal),
                    new ComboBoxGridItem(
                        "Configuration Test",
                        TestBehavior.ConfigurationTest
                    ),
                    new ComboBoxGridItem("Repair Only", TestBehavior.RepairOnly),
                    new ComboBoxGridItem("Repair Test", TestBehavior.RepairTest),
                    new ComboBoxGridItem(
                        "Validation Test",
                        TestBehavior.ValidationTest
                    ),
                ],
                typeof(TestBehavior)),
            new GridContextItem(
                "Retest Behavior",
                GridDataType.Enum,
                ContextItemType.ItemDetails,
                false,
                Colors.PowderBlue.ToSKColor(),
                [
                    new ComboBoxGridItem(
                        "Reset All Tests",
                        RetestBehavior.ResetAllTests
                    ),
                    new ComboBoxGridItem(
                        "Reset All Failed Tests To Last Detection Test As Unknown",
                        RetestBehavior.ResetAllFailedTestsToLastDetectionTestAsUnknown
                    ),
                    new ComboBoxGridItem(
                        "Reset All Tests To Last Failed Detection Tests As Unknown",
                        RetestBehavior.ResetAllTestsToLastFailedDetectionTestsAsUnknown
                    ),
                    new ComboBoxGridItem(
                        "Reset All Tests To Last Failed Test As Unknown",
                        RetestBehavior.ResetAllTestsToLastFailedTestAsUnknown
                    ),
                    new ComboBoxGridItem(
                        "Reset Last Failed Test As Unknown",
                        RetestBehavior.ResetLastFailedTestAsUnknown
                    ),
                ],
                typeof(RetestBehavior)),
            new GridContextItem(
                "Parameter Behavior",
                GridDataType.Enum,
                ContextItemType.ItemDetails,
                false,
                Colors.PowderBlue.ToSKColor(),
                [
                    new ComboBoxGridItem(
                        "Normal Pass/Fail",
                        TestParameterBehavior.NormalPassFail
                    ),
                    new ComboBoxGridItem(
                        "Enter Parameter Values",
                        TestParameterBehavior.EnterParameterValues
                    ),
                ],
                typeof(TestParameterBehavior)),
            new GridContextItem(
                "Button Icon",
                GridDataType.Enum,
                ContextItemType.ItemDetails,
                false,
                Colors.PowderBlue.ToSKColor(),
                [
                    new ComboBoxGridItem("Normal", ButtonIconType.Normal),
                    new ComboBoxGridItem("None", ButtonIconType.None),
                    new ComboBoxGridItem("Swapped", ButtonIconType.Swapped),
                    new ComboBoxGridItem("Custom", ButtonIconType.Custom),
                ],
                typeof(ButtonIconType)),
            new GridContextItem(
                "Button1 Text",
                GridDataType.String,
                ContextItemType.ItemDetails,
                false,
                Colors.PowderBlue.ToSKColor()
            ),
            new GridContextItem(
                "Button1 Text Color",
                GridDataType.Color,
                ContextItemType.ItemDetails,
                false,
                Colors.PowderBlue.ToSKColor()
            ),
            new GridContextItem(
                "Button1 Icon File",
                GridDataType.String,
                ContextItemType.ItemDetails,
                false,
                Colors.PowderBlue.ToSKColor()
            ),
            new GridContextItem(
                "Button2 Text",
                GridDataType.String,
                ContextItemType.ItemDetails,
                false,
                Colors.PowderBlue.ToSKColor()
            ),
            new GridContextItem(
                "Button2 Text Color",
                GridDataType.Color,
                ContextItemType.ItemDetails,
                false,
                Colors.PowderBlue.ToSKColor()
            ),
            new GridContextItem(
                "Button2 Icon File",
                GridDataType.String,
                ContextItemType.ItemDetails,
                false,
                Colors.PowderBlue.ToSKColor()
            ),
        ];
        #endregion
        
        #region Constructors

        /// <summary>
        /// Runs once before the class is first used, so the converters are in place before any
        /// fill, filter or edit. Each converter returns string.Empty for a value of the wrong type
        /// instead of throwing.
        /// </summary>
        static TestDetailsViewSettings()
        {
            // Info Design cells hold InfoDesign objects (FillGrid stores the looked-up design), so
            // this converter shows its Name. When FillGrid stores string.Empty because no design
            // was found, the type test fails and the cell text is empty too.
            _testDetails[ 1 ].IsSelection = true;
            _testDetails[ 1 ].ValueToString = delegate(object value)
            {
                if(!( value is InfoDesign infoDesign ))
                {
                    return string.Empty;
                }

                return infoDesign.Name;
            };

            // Screen Layout cells hold ViewPanelLayout objects found by ID, so the displayed text
            // is the layout's Name; the string.Empty FillGrid stores for a missing layout also
            // shows as empty.
            _testDetails[ 4 ].IsSelection = true;
            _testDetails[ 4 ].ValueToString = delegate (object sv)
            {
                if (!(sv is ViewPanelLayout screenLayout))
                {
                    return string.Empty;
                }

                return screenLayout.Name;
            };
            // RowIsNotFiltered calls these converters as well, so for the enum columns the filter
            // text is matched against the converter's output and not against the enum member name.
            _guidedTroubleshootingDetails[0].ValueToString = sv =>
            {
                if (sv is not GuidedTroubleshootingDescriptionType descriptionType)
                {
                    return string.Empty;
                }

                return descriptionType.ToDescription();
            };
            // Same pattern for TestBehavior, using its display text, which is also the text
            // UpdateObject tries first when a string comes back from the grid.
            _guidedTroubleshootingDetails[1].ValueToString = sv =>
            {
                if (sv is not TestBehavior testBehavior)
                {
                    return string.Empty;
                }

                return testBehavior.ToDisplayValue();
            };
            // RetestBehavior values show by display text; UpdateObject and UpdateCell parse the
            // same display text back before trying the plain string value.
            _guidedTroubleshootingDetails[2].ValueToString = sv =>
            {
                if (sv is not RetestBehavior retestBehavior)
                {
                    return string.Empty;
                }

                return retestBehavior.ToDisplayValue();
            };
            // Parameter behaviour uses its display text here, while SetParameterBehavior writes
            // ToString() into the attribute, so the stored attribute text and the shown text can
            // differ.
            _guidedTroubleshootingDetails[3].ValueToString = sv =>
            {
                if (sv is not TestParameterBehavior parameterBehavior)
                {
                    return string.Empty;
                }

                return parameterBehavior.ToDisplayValue();
            };
            // Enum ToString gives the member name, so a Button Icon cell reads "Swapped" or
            // "Custom" and a filter on this column matches those names.
            _guidedTroubleshootingDetails[4].ValueToString = sv =>
            {
                if (sv is not ButtonIconType icon)
                {
                    return string.Empty;
                }

                return icon.ToString();
            };
        }
        /// <summary>
        /// Returns the Name of an InfoDesign and string.Empty for anything else, null included, the
        /// same mapping as the Info Design converter.
        /// </summary>
        private static string InfoDesignToString(object value)
        {
            if (value is InfoDesign infoDesign)
            {
                return infoDesign.Name;
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns the Name of a ViewPanelLayout and string.Empty for anything else, the same
        /// mapping as the Screen Layout converter.
        /// </summary>
        private static string ScreenLayoutToString(object value)
        {
            if (value is ViewPanelLayout screenLayout)
            {
                return screenLayout.Name;
            }

            return string.Empty;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Appends top-level groups to rootList: the two fixed groups always, and "Test Attributes"
        /// only when the design has test attributes. The group names are the keys
        /// TreeControlAfterCheck switches on when a group is checked.
        /// </summary>
        public override void FillViewControlTree(
            System.Collections.Generic.List<GridViewTreeNode> rootList, 
            WorkbenchDiagnostic diagnostic,
            SelectedObjectGridContextTypeCollection contentTypes)
        {
            // With no diagnostic or design nothing is added, so the picker tree stays empty and no
            // column can be chosen.
            if(diagnostic is null)
            {
                return;
            }
            var design = diagnostic.Design;
            if(design is null)
            {
                return;
            }

            // Each group is added to rootList before UpdateNode runs, so the node is already in
            // the tree when its children are built from the static array.
            var nodeTestDetails = new GridViewTreeNode { Name = "Test Details" };
            rootList.Add(nodeTestDetails);
            UpdateNode(nodeTestDetails, _testDetails);

            var nodeGuidedTroubleshootingDetails =
                new GridViewTreeNode { Name = "Test Guided Troubleshooting Details" };
            rootList.Add(nodeGuidedTroubleshootingDetails);
            UpdateNode(nodeGuidedTroubleshootingDetails, _guidedTroubleshootingDetails);

            if(design != null)
            {
                // An empty TestAttributes collection leaves out the whole group instead of showing
                // an empty one.
                if(design.TestAttributes.Count > 0)
                {
                    var nodeTestAttributes = new GridViewTreeNode { Name = "Test Attributes" };
                    rootList.Add(nodeTestAttributes);
                    UpdateAttributesNode(nodeTestAttributes, design.TestAttributes);
                }
            }
        }
        
        /// <summary>
        /// Reacts to a checkbox change in the picker tree. Checking a group node rebuilds its
        /// children, and checking or unchecking a leaf adds or removes its column in
        /// SelectedColumns. Nothing happens without a diagnostic and design or when node is null.
        /// </summary>
        public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic is null)
            {
                return;
            }
            
            var design = diagnostic.Design;
            if(design is null)
            {
                return;
            }

            if(node is not null)
            {
                // The group names must be the exact strings FillViewControlTree gave the nodes;
                // any other name falls to the default branch and is treated as a column leaf.
                switch(node.Name)
                {
                    case "Test Details":
                        AddRemoveChildren(node, _testDetails);
                        break;
                    case "Test Guided Troubleshooting Details":
                        AddRemoveChildren(node, _guidedTroubleshootingDetails);
                        break;
                    case "Test Attributes":
                        // The attribute children are rebuilt from design.Attributes on every
                        // check, keeping only those whose Entity reports IsTestAttribute, so
                        // attributes added to the design since the last check appear.
                        var testAttributes = new List<ValueTemplate>();
                        foreach(var attribute in design.Attributes)
                        {
                            if(attribute.Entity.IsTestAttribute())
                            {
                                testAttributes.Add(attribute);
                            }
                        }
                        AddAttributeChildren(node, testAttributes, design);
                        break;
                    default:
                        // Leaves carry their GridContextItem in Item; a node without one, such as
                        // a group whose name matches no case above, changes nothing.
                        var contextItem = node.Item;
                        if(contextItem is not null)
                        {
                            // The check state decides the direction: checked adds the column to
                            // SelectedColumns, unchecked removes it. Column order in the grid
                            // follows the order of these calls.
                            if(node.IsChecked)
                            {
                                SelectedColumns.Add(contextItem);
                            }
                            else
                            {
                                SelectedColumns.Remove(contextItem);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sets up the columns: the fixed, editable "Test Name" column first, then the columns
        /// built by BuildGridColumns.
        /// </summary>
        public override void InitializeGrid(DataGrid gridView)
        {
            var nameColumn =  new DataGridTextColumn
            {
                Header = "Test Name",
                IsReadOnly = false,
                MinWidth = 200
            };
            // The name column gets its own GridContextItem in Tag rather than an entry from the
            // static arrays; its ColumnName "Test Name" is what UpdateObject, UpdateCell and
            // RowIsNotFiltered match on.
            var nameItem = new GridContextItem( 
                "Test Name",
                GridDataType.String,
                ContextItemType.ItemDetails,
                false,
                Colors.DarkGray.ToSKColor())
            {
                MinimumColumnWidth=200
            };
            nameColumn.Tag = nameItem;
            // Two-way binding means cell edits flow back into the row's Values collection at index
            // 0.
            nameColumn.Binding = new Binding("Values[0]")
            {
                Mode = BindingMode.TwoWay
            };
            gridView.Columns.Add(nameColumn);

            // FillGrid reads the header of SelectedColumns[i] from gridView.Columns[i + 1], so the
            // name column must stay at position 0 and the columns built here must follow
            // SelectedColumns in the same order.
            BuildGridColumns(gridView);
        }

        /// <summary>
        /// Rebuilds the rows for the tests in selectedObjects, applying filter to the column
        /// PreFill reports. The steps run in order: refresh the combo lists, build one value row
        /// per shown test, then hand rows, objects and read-only flags to PostFillAndSelect.
        /// </summary>
        public override void FillGrid(DataGrid gridView, 
            SelectedObjectCollection2 selectedObjects, 
            WorkbenchDiagnostic diagnostic, 
            string filter)
        {
            // A null diagnostic or design leaves the grid as it is; PreFill is not called.
            if(diagnostic is null)
            {
                return;
            }

            var design = diagnostic.Design;
            if(design is null)
            {
                return;
            }

            // PreFill supplies the index to reselect and the context item of the column the filter
            // applies to; that item is passed on to RowIsNotFiltered and PostFillAndSelect.
            PreFill(
                gridView,
                out var selectedIndex,
                out var item
            );

            // Without a filter column item the fill stops here, after PreFill but before
            // PostFillAndSelect.
            if(item is null)
            {
                return;
            }
            
            var testDetailses = selectedObjects.TestDetails;
            var rowCount = testDetailses.Count;
            // With no tests selected the method also returns before PostFillAndSelect.
            if(rowCount <= 0)
            {
                return;
            }

            var columnCount = SelectedColumns.Count;
            var rows = new List<object[]>(rowCount);
            var readOnlyLists = new List<bool[]>(rowCount);
            var testsAlsoShown = new List<object>(rowCount);

            // Refreshes the choice lists of the selected Info Design and Screen Layout columns
            // from the current diagnostic, so designs or layouts added since the last fill become
            // selectable. The lists are cleared first, so repeated fills do not pile up
            // duplicates.
            for (var outer = 0; outer < columnCount; outer++)
            {
                var column = SelectedColumns[outer];
                var columnName = column.ColumnName;
                switch (columnName)
                {
                    case "Info Design":
                        column.ComboBoxItems.Clear();
                        foreach(var infoDesign in diagnostic.InfoDesigns)
                        {
                            // Only info designs whose InfoType is Tests are offered; others are
                            // left out of the list.
                            if(infoDesign.InfoType == Project.Info.InfoType.Tests)
                            {
                                column.ComboBoxItems.Add(new ComboBoxGridItem(
                                    infoDesign.Name,
                                    infoDesign
                                ));
                            }
                        }

                        break;
                    case "Screen Layout":
                        column.ComboBoxItems.Clear();
                        foreach(var layout in diagnostic.Layouts)
                        {
                            column.ComboBoxItems.Add(new ComboBoxGridItem(layout.Name, layout));
                        }
                        break;
                }
            }
            // Read once here and used by the Parameter Behavior case of every row.
            var testDefaults = diagnostic.TestDefaults;
            for(var rowIndex = 0; rowIndex < rowCount; rowIndex++)
            {
                var testDetails = testDetailses[rowIndex];
                var test = testDetails.Test;

                // Tests without a Test or Procedure produce no row at all, so they never reach the
                // filter and are absent from every list handed to PostFillAndSelect.
                if(test is null)
                {
                    continue;
                }

                var procedure = test.Procedure;
                if(procedure is null)
                {
                    continue;
                }

                if (RowIsNotFiltered(testDetails, filter, item, diagnostic))
                {
                    // testsAlsoShown, rows and readOnlyLists each gain one entry per shown row,
                    // in the same order. PostFillAndSelect can therefore pair them by index, and
                    // filtered-out rows appear in none of them.
                    testsAlsoShown.Add(testDetails);
                    // Row layout: slot 0 holds the TestDetails object, slot 1 its name, and
                    // selected column i sits at slot i + 2. rowReadOnly uses i with no offset.
                    // With three selected columns, rowValues has 5 slots and rowReadOnly has 3.
                    var rowValues = new object[SelectedColumns.Count + 2];
                    var rowReadOnly = new bool[SelectedColumns.Count];
                    rowValues[0] = testDetails;
                    rowValues[1] = testDetails.Name;

                    for (var index = 0; index < columnCount; ++index)
                    {
                        // The header text, not the context item's name, picks the case below, so
                        // each column header must equal its item's ColumnName. Attribute columns
                        // also look up the attribute by this header.
                        var column = gridView.Columns[index + 1];
                        var columnHeader = column.Header?.ToString() ?? "";
                        var contextItem = SelectedColumns[index];
                        // Columns that fit no case keep null in their slot, as do attribute
                        // columns whose attribute the test lacks.
                        switch (contextItem.ItemType)
                        {
                            case ContextItemType.ItemDetails:
                                switch(columnHeader)
                                {
                                    case "Default Name":
                                        // DefaultName is a bool, which matches the True/False
                                        // choices defined for this column.
                                        rowValues[ index + 2 ]=testDetails.DefaultName;
                                        break;
                                    case "Info Design":
                                        // The test stores only the info design's name; the object
                                        // is looked up here so the cell holds the InfoDesign the
                                        // converter can show. When no design of that name exists,
                                        // string.Empty is stored.
                                        var infoDesign = diagnostic.InfoDesigns.FindInfoDesignByName(testDetails.InfoDesignName);
                                        if(infoDesign is null)
                                        {
                                            rowValues[ index + 2 ] = string.Empty;
                                        }
                                        else 
                                        {
                                            rowValues[ index + 2 ] = infoDesign;
                                        }
                                        // Info Design, Test Type, Tree Test Type and Screen Layout
                                        // are marked read-only per row. Other columns keep the
                                        // false that a new bool array holds, except Parameter
                                        // Behavior, which sets its flag itself.
                                        rowReadOnly[ index ] = true;
                                        break;
                                    case "Test Type": 
                                        if(procedure is not null)
                                        {
                                            rowValues[ index + 2 ] = procedure.TestType;
                                        }
                                        rowReadOnly[ index ] = true;
                                        break;
                                    case "Tree Test Type":
                                        if(procedure is not null)
                                        {
                                            rowValues[ index + 2 ] = procedure.TreeTestType;
                                        }
                                        rowReadOnly[ index ] = true;
                                        break;
                                    case "Screen Layout":
                                        // ScreenLayoutID is resolved to the layout object; an ID
                                        // with no matching layout, such as the -1 UpdateObject
                                        // stores for "no layout", yields string.Empty.
                                        var viewPanelLayout = diagnostic.Layouts.FindByID(testDetails.ScreenLayoutID);
                                        if(viewPanelLayout is not null)
                                        {
                                            rowValues[ index + 2 ] = viewPanelLayout;
                                        }
                                        else
                                        {
                                            rowValues[ index + 2 ]=string.Empty;
                                        }
                                        rowReadOnly[ index ] = true;
                                        break;
                                    case "Description Panel":
                                        rowValues[index + 2] = testDetails.GuidedTroubleshootingDescriptionType;
                                        break;
                                    case "Test Behavior":
                                        rowValues[index + 2] = testDetails.TestBehavior;
                                        break;
                                    case "Retest Behavior":
                                        rowValues[index + 2] = testDetails.RetestBehavior;
                                        break;
                                    case "Parameter Behavior":
                                        // When the test defaults take the parameter behaviour from
                                        // an attribute, the value comes from the test attribute
                                        // named by ParameterAttribute. Its text is parsed as an
                                        // explicit value first, then as a plain string value. If
                                        // both fail, or the attribute is missing, the stored
                                        // ParameterBehavior field is shown instead. All three
                                        // outcomes stay editable; SetParameterBehavior writes back
                                        // along the same path.
                                        if(testDefaults.ParameterBehaviorSource == ParameterBehaviorSource.DefinedByAttribute)
                                        {
                                            var attribute = test.Attributes.FindAttibuteByName(testDefaults.ParameterAttribute);
                                            var currentValue = string.Empty;
                                            if(attribute is not null)
                                            {
                                                currentValue = attribute.ToString();
                                            }
                                            if(TestParameterBehaviorClass.TryParseExplicit(currentValue, out var parameterBehavior))
                                            {
                                                rowValues[index + 2] = parameterBehavior;
                                                rowReadOnly[index] = false;
                                            }
                                            else if(TestParameterBehaviorClass.TryParseStringValue(currentValue, out parameterBehavior))
                                            {
                                                rowValues[index + 2] = parameterBehavior;
                                                rowReadOnly[index] = false;
                                            }
                                            else
                                            {
                                                rowValues[index + 2] = testDetails.ParameterBehavior;
                                                rowReadOnly[index] = false;
                                            }
                                        }
                                        else
                                        {
                                            // With any other source the field is shown read-only,
                                            // so this column can only be edited when the behaviour
                                            // comes from the attribute.
                                            rowValues[index + 2] = testDetails.ParameterBehavior;
                                            rowReadOnly[index] = true;
                                        }
                                        break;
                                    case "Button Icon":
                                        rowValues[index + 2] = testDetails.ButtonIcon;
                                        break;
                                    case "Button1 Text":
                                        rowValues[index + 2] = testDetails.Button1Text;
                                        break;
                                    case "Button1 Text Color":
                                        rowValues[index + 2] = testDetails.Button1TextColor;
                                        break;
                                    case "Button1 Icon File":
                                        rowValues[index + 2] = testDetails.Button1IconFile;
                                        break;
                                    case "Button2 Text":
                                        rowValues[index + 2] = testDetails.Button2Text;
                                        break;
                                    case "Button2 Text Color":
                                        rowValues[index + 2] = testDetails.Button2TextColor;
                                        break;
                                    case "Button2 Icon File":
                                        rowValues[index + 2] = testDetails.Button2IconFile;
                                        break;
                                    case "Description":
                                        rowValues[ index + 2 ] = testDetails.Description;
                                        break;
                                    case "Prompt":
                                        // Prompt is read from the Test itself, which is also where
                                        // UpdateObject writes it.
                                        rowValues[ index + 2 ] = test.Prompt;
                                        break;
                                }
                                break;

                            // Attribute columns show the raw attribute value; a test without that
                            // attribute leaves the slot null.
                            case ContextItemType.Attribute:
                                var attr = test.Attributes.FindAttibuteByName(columnHeader);
                                if (attr is not null)
                                {
                                    rowValues[ index + 2 ] = attr.Value?.AttrValue;
                                }
                                break;
                        }
                    }

                    // Rows and read-only flags are added together, so for each shown test the two
                    // lists stay aligned by index with testsAlsoShown.
                    rows.Add(rowValues);
                    readOnlyLists.Add(rowReadOnly);
                }
            }
            // Receives only the shown rows; rows skipped for a missing test or procedure and rows
            // rejected by the filter are absent from all three lists.
            PostFillAndSelect(gridView, rows, testsAlsoShown, item, selectedIndex, readOnlyLists);
        }

        /// <summary>
        /// Returns true to keep a row and false to hide it. Missing context (diagnostic, filter
        /// column item, a TestDetails row, its test or procedure) or a blank filter keeps the row.
        /// Otherwise only the column named by item is tested, and a column not listed in the switch
        /// keeps every row.
        /// </summary>
        public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic is null)
            {
                return true;
            }
            if(item is null)
            {
                return true;
            }
            if (string.IsNullOrWhiteSpace(filter))
            {
                return true;
            }
            // The filter is lowercased here and each value is lowercased before the comparison,
            // which is also case-insensitive; so filter "REP" matches the text "Repair".
            var lower = filter.ToLower();
            var columnName = item.ColumnName;
            if(rowobject is not TestDetails testDetails)
            {
                return true;
            }
            var test = testDetails.Test;
            if(test is null)
            {
                return true;
            }
            var procedure = test.Procedure;
            if(procedure is null)
            {
                return true;
            }

            switch(columnName)
            {
                case "Test Name":
                    // Example: Name "Power Check" with filter "CHECK" gives "power
                    // check".Contains("check"), so the row is kept.
                    return testDetails.Name.ToLower().Contains(lower, System.StringComparison.CurrentCultureIgnoreCase);
                case "Default Name":
                    if (testDetails is not null)
                    {
                        // DefaultName is a bool, so its text is "True" or "False"; filter "tru"
                        // keeps rows where the test uses its default name and hides the others.
                        return testDetails.DefaultName.ToString().ToLower().Contains(lower, System.StringComparison.CurrentCultureIgnoreCase);
                    }
                    return true;
                case "Info Design":
                    // A test with no info design name is kept whatever the filter; otherwise the
                    // stored name, not the looked-up object, is matched.
                    return testDetails is null ||
                           string.IsNullOrWhiteSpace(testDetails.InfoDesignName) ||
                           testDetails.InfoDesignName.ToLower().Contains(lower, System.StringComparison.CurrentCultureIgnoreCase); 
                case "Test Type":
                    if (item.ValueToString is not null)
                    {
                        // Test Type is matched through the column's converter; a null converter
                        // result keeps the row.
                        return item.ValueToString(procedure.TestType)?.ToLower().Contains(lower, System.StringComparison.CurrentCultureIgnoreCase) ?? true;
                    }
                    return true;
                case "Tree Test Type":
                    if (item.ValueToString is not null)
                    {
                        return item.ValueToString(procedure.TreeTestType)?.ToLower().Contains(lower, System.StringComparison.CurrentCultureIgnoreCase) ?? true;
                    }
                    return true;
                case "Screen Layout":
                    if (testDetails is not null)
                    {
                        // The layout is found by ID as in FillGrid; a test whose ID matches no
                        // layout is kept rather than hidden.
                        var viewPanelLayout = diagnostic.Layouts.FindByID(testDetails.ScreenLayoutID);
                        if(viewPanelLayout is not null)
                        {
                            return viewPanelLayout.Name.ToLower().Contains(lower, System.StringComparison.CurrentCultureIgnoreCase);
                        }
                    }
                    return true;
                case "Description Panel":
                    if (item.ValueToString is not null)
                    {
                        // A null converter keeps the row for Description Panel, as for the two
                        // test type columns above.
                        return item.ValueToString(testDetails.GuidedTroubleshootingDescriptionType)?.ToLower().Contains(lower, System.StringComparison.CurrentCultureIgnoreCase) ?? true;
                    }
                    return true;
                case "Test Behavior":
                    if(item.ValueToString is not null)
                    {
                        return item.ValueToString(testDetails.TestBehavior)?.ToLower().Contains(lower, System.StringComparison.CurrentCultureIgnoreCase) ?? true;
                    }
                    // For Test Behavior, and for Retest Behavior, Parameter Behavior and Button
                    // Icon below, a column item with no converter hides the row instead of keeping
                    // it.
                    return false;
                case "Retest Behavior":
                    if(item.ValueToString is not null)
                    {
                        return item.ValueToString(testDetails.RetestBehavior)?.ToLower().Contains(lower, System.StringComparison.CurrentCultureIgnoreCase) ?? true;
                    }
                    return false;
                case "Parameter Behavior":
                    if (item.ValueToString is not null)
                    {
                        // This matches the converter's text for ParameterBehavior, the stored
                        // field, even when FillGrid shows a value taken from the test attribute.
                        return item.ValueToString(testDetails.ParameterBehavior)?.ToLower().Contains(lower, System.StringComparison.CurrentCultureIgnoreCase) ?? true;
                    }
                    return false;
                case "Button Icon":
                    if(item.ValueToString is not null)
                    {
                        // Button Icon's converter returns the enum member name, so filter "cust"
                        // keeps rows whose icon type is Custom.
                        return item.ValueToString(testDetails.ButtonIcon)?.ToLower()
                            .Contains(lower, System.StringComparison.CurrentCultureIgnoreCase) ?? true;
                    }
                    return false;
                case "Button1 Text":
                    // For the four button text and icon file columns, an empty or whitespace value
                    // hides the row; example: Button1Text "Retest now" with filter "TEST" is kept,
                    // a blank Button1Text is hidden.
                    return testDetails is not null &&
                           !string.IsNullOrWhiteSpace(testDetails.Button1Text) &&
                           testDetails.Button1Text.ToLower().Contains(lower, StringComparison.CurrentCultureIgnoreCase);
                case "Button1 Icon File":
                    return testDetails is not null &&
                           !string.IsNullOrWhiteSpace(testDetails.Button1IconFile) &&
                           testDetails.Button1IconFile.ToLower().Contains(lower, StringComparison.CurrentCultureIgnoreCase);
                case "Button2 Text":
                    return testDetails is not null &&
                           !string.IsNullOrWhiteSpace(testDetails.Button2Text) &&
                           testDetails.Button2Text.ToLower().Contains(lower, StringComparison.CurrentCultureIgnoreCase);
                case "Button2 Icon File":
                    return testDetails is not null &&
                           !string.IsNullOrWhiteSpace(testDetails.Button2IconFile) &&
                           testDetails.Button2IconFile.ToLower().Contains(lower, StringComparison.CurrentCultureIgnoreCase);
                case "Description":
                    // Description filtering reads procedure.Description, and an empty one hides
                    // the row.
                    return procedure is not null &&
                           !string.IsNullOrWhiteSpace(procedure.Description) &&
                           procedure.Description.ToLower().Contains(lower, System.StringComparison.CurrentCultureIgnoreCase);
            }
            // Columns with no case here, such as Prompt, the two button colours and every
            // attribute column, never hide a row.
            return true;
        }
        #endregion

        #region Update
        /// <summary>
        /// Writes one edited cell value into the model. The value can arrive already typed (an
        /// enum, InfoDesign, ViewPanelLayout, SKColor or bool) or as text, which is parsed where a
        /// parser exists; text that fails to parse leaves the model unchanged. Nothing happens
        /// without a diagnostic, design, context item, TestDetails object or Test.
        /// </summary>
        public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
        {
            if(diagnostic is null)
            {
                return;
            }
            var design = diagnostic?.Design;
            if(design is null)
            {
                return;
            }

            if(contextItem is null)
            {
                return;
            }

            if(selectedObject is not TestDetails testDetails)
            {
                return;
            }

            var test = testDetails.Test;
            if(test is null)
            {
                return;
            }

            var columnName = contextItem.ColumnName;
            switch(contextItem.ItemType)
            {
                case ContextItemType.ItemDetails:
                    // Renaming a test clears DefaultName and pushes false into the row's Default
                    // Name value, so the display agrees with the model.
                    if(columnName.Equals("Test Name"))
                    {
                        if(value is string s)
                        {
                            testDetails.Name = s;
                            testDetails.DefaultName = false;
                            row.UpdateValue("Default Name", false);
                        }
                    }
                    else if(columnName.Equals("Default Name"))
                    {
                        // Strings are parsed with bool.TryParse, so "true" or "False" are accepted
                        // and any other text is ignored.
                        if(value is bool flag)
                        {
                            testDetails.DefaultName = flag;
                        }
                        else if(value is string stringValue)
                        {
                            if(bool.TryParse(stringValue, out flag))
                            {
                                testDetails.DefaultName = flag;
                            }
                        }
                    }
                    else if(columnName.Equals("Info Design"))
                    {
                        // Only the name is stored. A string is stored as it is, without checking
                        // that such a design exists, and any other value, null included, clears
                        // the name.
                        if(value is InfoDesign infoDesign)
                        {
                            testDetails.InfoDesignName = infoDesign.Name;
                        }
                        else if(value is string _string)
                        {
                            testDetails.InfoDesignName = _string;
                        }
                        else
                        {
                            testDetails.InfoDesignName = string.Empty;
                        }
                    }
                    else if(columnName.Equals("Description"))
                    {
                        // Description and Prompt write into the Test and set
                        // design.UpdateRequired; the other detail columns in this switch change
                        // TestDetails without setting that flag.
                        if(value is string s)
                        {
                            if (testDetails.Test is not null)
                            {
                                testDetails.Test.Description = s;
                                design.UpdateRequired = true;
                            }
                        }
                    }
                    else if(columnName.Equals("Prompt"))
                    {
                        if (value is string s)
                        {
                            if (testDetails.Test is not null)
                            {
                                testDetails.Test.Prompt = s;
                                design.UpdateRequired = true;
                            }
                        }
                    }
                    else if(columnName.Equals("Screen Layout"))
                    {
                        // Anything other than a ViewPanelLayout, including null or text, stores
                        // -1, which FillGrid then finds no layout for and shows as empty.
                        if(value is ViewPanelLayout screenLayout)
                        {
                            testDetails.ScreenLayoutID = screenLayout.ID;
                        }
                        else
                        {
                            testDetails.ScreenLayoutID = -1;
                        }
                    }
                    else if(columnName.Equals("Description Panel"))
                    {
                        if(value is GuidedTroubleshootingDescriptionType descriptionType)
                        {
                            testDetails.GuidedTroubleshootingDescriptionType = descriptionType;
                        }
                        else if(value is string _string)
                        {
                            // Description Panel text is converted by ParseDisplayString without a
                            // success check, so whatever that parser returns for unknown text is
                            // stored.
                            testDetails.GuidedTroubleshootingDescriptionType = GuidedTroubleshootingDescriptionTypeClass.ParseDisplayString(_string);
                        }
                    }
                    else if(columnName.Equals("Test Behavior"))
                    {
                        // A Test Behavior value is taken as an enum, else parsed first as display
                        // text, then as a plain string value. Each successful change also resets
                        // both button texts through UpdateButtonTextForBehavior, so custom button
                        // texts are overwritten.
                        if(value is TestBehavior testBehavior)
                        {
                            testDetails.TestBehavior = testBehavior;
                            UpdateButtonTextForBehavior(testDetails, row);
                        }
                        else if(value is string _string)
                        {
                            if(TestBehaviorClass.TryParseDisplayValue(_string, out var @enum))
                            {
                                testDetails.TestBehavior = @enum;
                                UpdateButtonTextForBehavior(testDetails, row);
                            }
                            else if(TestBehaviorClass.TryParseStringValue(_string, out @enum))
                            {
                                testDetails.TestBehavior = @enum;
                                UpdateButtonTextForBehavior(testDetails, row);
                            }
                        }
                    }
                    else if(columnName.Equals("Retest Behavior"))
                    {
                        if(value is RetestBehavior retestBehavior)
                        {
                            testDetails.RetestBehavior = retestBehavior;
                        }
                        else if(value is string _string)
                        {
                            // Retest Behavior accepts the same two text forms as Test Behavior,
                            // display text first, but changes no other column.
                            if(RetestBehaviorClass.TryParseDisplayValue(_string, out var @enum))
                            {
                                testDetails.RetestBehavior = @enum;
                            }
                            else if(RetestBehaviorClass.TryParseStringValue(_string, out @enum))
                            {
                                testDetails.RetestBehavior = @enum;
                            }
                        }
                    }
                    else if(columnName.Equals("Parameter Behavior"))
                    {
                        // Parameter Behavior text is tried in three forms, explicit, display and
                        // plain string, in that order; the first that parses is passed to
                        // SetParameterBehavior, which decides whether the attribute or the field
                        // receives it.
                        if(value is TestParameterBehavior parameterBehavior)
                        {
                            SetParameterBehavior(testDetails, parameterBehavior, diagnostic);
                        }
                        else if(value is string _string)
                        {
                            if(TestParameterBehaviorClass.TryParseExplicit(_string, out var @enum))
                            {
                                SetParameterBehavior(testDetails, @enum, diagnostic);
                            }
                            else if(TestParameterBehaviorClass.TryParseDisplayValue(_string, out @enum))
                            {
                                SetParameterBehavior(testDetails, @enum, diagnostic);
                            }
                            else if(TestParameterBehaviorClass.TryParseStringValue(_string, out @enum))
                            {
                                SetParameterBehavior(testDetails, @enum, diagnostic);
                            }
                        }
                    }
                    else if(columnName.Equals("Button Icon"))
                    {
                        if(value is ButtonIconType iconType)
                        {
                            testDetails.ButtonIcon = iconType;
                        }
                        else if(value is string _string)
                        {
                            // Button Icon text must parse with TryParseString; otherwise the
                            // current icon type stays.
                            if(ButtonIconTypeClass.TryParseString(_string, out var @enum))
                            {
                                testDetails.ButtonIcon = @enum;
                            }
                        }
                    }
                    else if(columnName.Equals("Button1 Text"))
                    {
                        if(value is string s)
                        {
                            testDetails.Button1Text = s;
                        }
                    }
                    else if(columnName.Equals("Button1 Text Color"))
                    {
                        // Colour columns accept only an SKColor; text or any other value leaves
                        // the current colour.
                        if(value is SKColor Button1TextColor)
                        {
                            testDetails.Button1TextColor = Button1TextColor;
                        }
                    }
                    else if(columnName.Equals("Button1 Icon File"))
                    {
                        if(value is string s)
                        {
                            testDetails.Button1IconFile = s;
                        }
                    }
                    else if(columnName.Equals("Button2 Text"))
                    {
                        if(value is string s)
                        {
                            testDetails.Button2Text = s;
                        }
                    }
                    else if(columnName.Equals("Button2 Text Color"))
                    {
                        if(value is SKColor Button2TextColor)
                        {
                            testDetails.Button2TextColor = Button2TextColor;
                        }
                    }
                    else if(columnName.Equals("Button2 Icon File"))
                    {
                        if(value is string s)
                        {
                            testDetails.Button2IconFile = s;
                        }
                    }
                    break;

                case ContextItemType.Attribute:
                    // Attribute columns are written through UpdateAttribute into the test's
                    // attribute collection, with the design passed along.
                    UpdateAttribute(contextItem, test.Attributes, value, design);
                    break;
            }
        }

        /// <summary>
        /// Stores an edited parameter behaviour where FillGrid reads it: in the test attribute named
        /// by the test defaults when they take the behaviour from it and it holds one, otherwise in
        /// ParameterBehavior.
        /// </summary>
        private static void SetParameterBehavior(TestDetails testDetails, TestParameterBehavior parameterBehavior, WorkbenchDiagnostic diagnostic)
        {
            // The write goes to the attribute only under the same conditions FillGrid uses to read
            // from it: source DefinedByAttribute and attribute text that parses as explicit or
            // string value. An edit therefore shows up again on the next fill.
            var testDefaults = diagnostic.TestDefaults;
            if(testDefaults.ParameterBehaviorSource == ParameterBehaviorSource.DefinedByAttribute)
            {
                var attribute = testDetails.Test?.Attributes.FindAttibuteByName(testDefaults.ParameterAttribute);
                var currentValue = attribute?.ToString() ?? string.Empty;
                // The attribute's Value must also be a PrimitiveValue; if not, the edit falls
                // through to the ParameterBehavior field.
                if((TestParameterBehaviorClass.TryParseExplicit(currentValue, out _) || TestParameterBehaviorClass.TryParseStringValue(currentValue, out _))
                    && attribute.Value is PrimitiveValue primitiveValue)
                {
                    // The first entry of the primitive value receives the enum's member name, and
                    // UpdateRequired is set on the design; the ParameterBehavior field is left as
                    // it was.
                    primitiveValue.Values[0].Value = parameterBehavior.ToString();
                    diagnostic.Design.UpdateRequired = true;
                    return;
                }
            }
            // Reached when the source is not the attribute, or the attribute is missing,
            // unparsable or not a PrimitiveValue.
            testDetails.ParameterBehavior = parameterBehavior;
        }

        /// <summary>
        /// Sets both button texts for the current TestBehavior in the model and in the displayed
        /// row together. Normal and ValidationTest share the pass/fail texts; the two repair
        /// behaviours clear Button2Text. Behaviours without a case here leave both texts untouched.
        /// </summary>
        private static void UpdateButtonTextForBehavior(TestDetails testDetails, DynamicRow row)
        {
            switch (testDetails.TestBehavior)
            {
                case TestBehavior.Normal:
                case TestBehavior.ValidationTest:
                    testDetails.Button1Text = WinFormStrings.PassText1;
                    testDetails.Button2Text = WinFormStrings.FailText1;
                    row.UpdateValue("Button1 Text", WinFormStrings.PassText1);
                    row.UpdateValue("Button2 Text", WinFormStrings.FailText1);
                    break;
                case TestBehavior.ConfigurationTest:
                    testDetails.Button1Text = WinFormStrings.IsNotConfiguration;
                    testDetails.Button2Text = WinFormStrings.IsConfiguration;
                    row.UpdateValue("Button1 Text", WinFormStrings.IsNotConfiguration);
                    row.UpdateValue("Button2 Text", WinFormStrings.IsConfiguration);
                    break;
                case TestBehavior.RepairTest:
                    testDetails.Button1Text = WinFormStrings.RepairAndRetest;
                    testDetails.Button2Text = string.Empty;
                    row.UpdateValue("Button1 Text", WinFormStrings.RepairAndRetest);
                    row.UpdateValue("Button2 Text", string.Empty);
                    break;
                case TestBehavior.RepairOnly:
                    testDetails.Button1Text = WinFormStrings.RepairAndContinue;
                    testDetails.Button2Text = string.Empty;
                    row.UpdateValue("Button1 Text", WinFormStrings.RepairAndContinue);
                    row.UpdateValue("Button2 Text", string.Empty);
                    break;
            }
        }

        /// <summary>
        /// Updates the displayed row for an edited cell, converting text to the same typed values
        /// UpdateObject accepts. The model changes only in two places: Test Name clears
        /// DefaultName, and attribute columns are written through UpdateAttribute.
        /// </summary>
        public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
        {
            if (diagnostic is null)
            {
                return;
            }
            var design = diagnostic.Design;
            if(design is null)
            {
                return;
            }

            if (contextItem is null)
            {
                return;
            }

            if(selectedObject is not TestDetails testDetails)
            {
                return;
            }

            var columnName = contextItem.ColumnName;
            switch(contextItem.ItemType)
            {
                case ContextItemType.ItemDetails:
                    if(columnName.Equals("Test Name"))
                    {
                        // Any string is accepted as the new name and shown as it is.
                        if(value is string)
                        {
                            dynamicRow.UpdateValue(columnName, value);
                            testDetails.DefaultName = false;

                            // Default Name is refreshed only when that column is selected, found
                            // by scanning SelectedColumns for its name; the loop stops at the
                            // first match.
                            var count = SelectedColumns.Count;
                            for(var index = 0; index < count; ++index)
                            {
                                if(SelectedColumns[index].ColumnName.Equals("Default Name"))
                                {
                                    dynamicRow.UpdateValue("Default Name", false);
                                    break;
                                }
                            }
                        }
                    }
                    else if(columnName.Equals("Default Name"))
                    {
                        if(value is bool flag)
                        {
                            dynamicRow.UpdateValue(columnName, flag);
                        }
                        else if(value is string stringValue)
                        {
                            if(bool.TryParse(stringValue, out flag))
                            {
                                dynamicRow.UpdateValue(columnName, flag);
                            }
                        }
                    }
                    else if(columnName.Equals("Info Design"))
                    {
                        if(value is InfoDesign infoDesign)
                        {
                            dynamicRow.UpdateValue(columnName, infoDesign);
                        }
                        else if(value is string infoDesignString)
                        {
                            // Text is resolved to the InfoDesign of that name so the cell holds an
                            // object the converter can show; an unknown name shows as empty.
                            var _infoDesign = diagnostic.InfoDesigns.FindInfoDesignByName(infoDesignString);
                            if(_infoDesign is not null)
                            {
                                dynamicRow.UpdateValue(columnName, _infoDesign);
                            }
                            else { 
                                dynamicRow.UpdateValue(columnName,string.Empty);
                            }
                        }
                    }
                    else if(columnName.Equals("Description"))
                    {
                        if(value is string s)
                        {
                            dynamicRow.UpdateValue(columnName, s);
                        }
                    } else if (columnName.Equals("Prompt"))
                    {
                        if (value is string s)
                        {
                            dynamicRow.UpdateValue(columnName, s);
                        }
                    } else if (columnName.Equals("Screen Layout"))
                    {
                        if (value is ViewPanelLayout vpl)
                        {
                            dynamicRow.UpdateValue(columnName, vpl);
                        }
                        else if (value is string vplString)
                        {
                            // Text is matched by exact name against the column's current choices,
                            // which FillGrid rebuilt from the diagnostic's layouts; with no match
                            // the cell keeps its value.
                            foreach (var item in contextItem.ComboBoxItems)
                            {
                                if (item.Value is ViewPanelLayout layout && layout.Name.Equals(vplString))
                                {
                                    dynamicRow.UpdateValue(columnName, layout);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Any value that is neither a layout nor text, null included, clears
                            // the displayed layout.
                            dynamicRow.UpdateValue(columnName, null);
                        }
                    } else if (columnName.Equals("Description Panel"))
                    {
                        if (value is GuidedTroubleshootingDescriptionType descriptionPanel)
                        {
                            dynamicRow.UpdateValue(columnName, descriptionPanel);
                        } else if (value is string _string)
                        {
                            dynamicRow.UpdateValue(columnName, GuidedTroubleshootingDescriptionTypeClass.ParseDisplayString(_string));
                        }
                    } else if (columnName.Equals("Test Behavior"))
                    {
                        if (value is TestBehavior testBehavior)
                        {
                            dynamicRow.UpdateValue(columnName, testBehavior);
                        } else if (value is string _string)
                        {
                            // The same two parses as UpdateObject, display text first; a
                            // successful parse here does not refresh the button text cells, which
                            // UpdateObject does through UpdateButtonTextForBehavior.
                            if (TestBehaviorClass.TryParseDisplayValue(_string, out var _enum))
                            {
                                dynamicRow.UpdateValue(columnName, _enum);
                            }else if (TestBehaviorClass.TryParseStringValue(_string, out _enum))
                            {
                                dynamicRow.UpdateValue(columnName, _enum);
                            }
                        }
                    } else if (columnName.Equals("Retest Behavior"))
                    {
                        if (value is RetestBehavior retestBehavior)
                        {
                            dynamicRow.UpdateValue(columnName, retestBehavior);
                        } else if (value is string _string)
                        {
                            if (RetestBehaviorClass.TryParseDisplayValue(_string, out var _enum))
                            {
                                dynamicRow.UpdateValue(columnName, _enum);
                            }else if(RetestBehaviorClass.TryParseStringValue(_string, out _enum))
                            {
                                dynamicRow.UpdateValue(columnName, _enum);
                            }
                        }
                    } else if (columnName.Equals("Parameter Behavior"))
                    {
                        if (value is TestParameterBehavior parameterBehavior)
                        {
                            dynamicRow.UpdateValue(columnName, parameterBehavior);
                        } else if (value is string _string)
                        {
                            // Parses in the same explicit, display, plain order as UpdateObject,
                            // so both methods settle on the same enum for a given text.
                            if (TestParameterBehaviorClass.TryParseExplicit(_string, out var _enum))
                            {
                                dynamicRow.UpdateValue(columnName, _enum);
                            }else if (TestParameterBehaviorClass.TryParseDisplayValue(_string, out _enum))
                            {
                                dynamicRow.UpdateValue(columnName, _enum);
                            }else if(TestParameterBehaviorClass.TryParseStringValue(_string, out _enum))
                            {
                                dynamicRow.UpdateValue(columnName, _enum);
                            }
                        }
                    } else if (columnName.Equals("Button Icon"))
                    {
                        if(value is ButtonIconType iconType)
                        {
                            dynamicRow.UpdateValue(columnName, iconType);
                        }else if (value is string _string)
                        {
                            if(ButtonIconTypeClass.TryParseString(_string, out var _enum))
                            {
                                dynamicRow.UpdateValue(columnName, _enum);
                            }
                        }
                    } else if (columnName.Equals("Button1 Text"))
                    {
                        if(value is string s)
                        {
                            dynamicRow.UpdateValue(columnName, s);
                        }
                    } else if (columnName.Equals("Button1 Text Color"))
                    {
                        if(value is SKColor Button1TextColor)
                        {
                            dynamicRow.UpdateValue(columnName, Button1TextColor);
                        }
                    } else if (columnName.Equals("Button1 Icon File"))
                    {
                        if(value is string s)
                        {
                            dynamicRow.UpdateValue(columnName, s);
                        }
                    } else if (columnName.Equals("Button2 Text"))
                    {
                        if(value is string s)
                        {
                            dynamicRow.UpdateValue(columnName, s);
                        }
                    } else if (columnName.Equals("Button2 Text Color"))
                    {
                        if(value is SKColor Button2TextColor)
                        {
                            dynamicRow.UpdateValue(columnName, Button2TextColor);
                        }
                    } else if (columnName.Equals("Button2 Icon File"))
                    {
                        if(value is string s)
                        {
                            dynamicRow.UpdateValue(columnName, s);
                        }
                    }
                    break;

                case ContextItemType.Attribute:
                    var test = testDetails.Test;
                    if(test is not null)
                    {
                        // The attribute is written first and then read back, so the cell shows the
                        // value as stored rather than the raw input; a test without that attribute
                        // leaves the cell unchanged.
                        UpdateAttribute(contextItem, test.Attributes, value, design);
                        var attr = test.Attributes.FindAttibuteByName(contextItem.ColumnName);
                        if(attr is not null)
                        {
                            dynamicRow.UpdateValue(contextItem.ColumnName, attr.Value?.AttrValue);
                        }
                    }
                    break;
            }
        }
        #endregion

        #region Misc
        /// <summary>
        /// Empty body: deleting content from this view changes neither the grid nor the diagnostic.
        /// </summary>
        public override void DeleteContent(WorkbenchDiagnostic diagnostic, DataGrid gridView)
        {

        }
        #endregion
    }
}
