/*
 * Supplies the grid settings for test objects: the column catalogue, the column-picker tree, the
 * rows built from selected tests, filtering, and writing edits back. The static constructor builds
 * two fixed column sets once; FillViewControlTree turns them, plus any project test attributes,
 * into picker roots, and TreeControlAfterCheck moves checked leaf columns in and out of
 * SelectedColumns. InitializeGrid puts the test-name column first and then calls BuildGridColumns.
 * FillGrid reads the header of grid column j+1 for SelectedColumns[j], so it depends on that
 * layout. UpdateObject writes an edited value into the Test and sets the project's UpdateRequired
 * flag, while UpdateCell refreshes the displayed row value.
 */
using System.Text;
using Avalonia.Controls;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Draw;
using EVRALIX.Project;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Workbench;
using SkiaSharp;

namespace EVRALIX.Controls.GridView.ViewSettings;

public class TestViewSettings : AbstractViewSettings
{
    /// <summary>
    /// Columns listed under the "Test Details" picker root: two enum columns with combo-box choices
    /// and two string columns.
    /// </summary>
    private static readonly GridContextItem[] _testDetails;

    /// <summary>
    /// Columns listed under the "Test Outcomes" picker root; all four are strings derived from the
    /// test procedure's outcomes in FillGrid.
    /// </summary>
    private static readonly GridContextItem[] _testOutcomes;

    public override GridContentsType ContentsType => GridContentsType.Tests;

    public static GridContextItem[] TestDetails => _testDetails;

    public static GridContextItem[] TestOutcomes => _testOutcomes;

    /// <summary>
    /// Runs once, before the first use of the type, so both column arrays are shared by every
    /// TestViewSettings instance.
    /// </summary>
    static TestViewSettings()
    {
        // headerBackground colours the string columns, and the light grey backgroundColor (245,
        // 245, 245) colours the two enum columns.
        SKColor headerBackground = Colors.AliceBlue.ToSKColor();
        SKColor backgroundColor = new(245, 245, 245);

        // "Test Type" and "Tree Test Type" carry identical TestType choice lists with the same
        // label and colour per value, so a change to one list should be made to the other as well.
        _testDetails =
        [
            new GridContextItem("Test Type", GridDataType.Enum, ContextItemType.ItemDetails, true, backgroundColor, [
                new ComboBoxGridItem("BIT Test", TestType.BIT, Colors.Gold.ToSKColor()),
                new ComboBoxGridItem("Diagnostic Procedure Test", TestType.DiagnosticProc, Colors.AliceBlue.ToSKColor()),
                new ComboBoxGridItem("Effect Test", TestType.Effect, Colors.AntiqueWhite.ToSKColor()),
                new ComboBoxGridItem("Group Test", TestType.Group, Colors.Aquamarine.ToSKColor()),
                new ComboBoxGridItem("Hierarchical Test", TestType.Hierarchical, Colors.Bisque.ToSKColor()),
                new ComboBoxGridItem("Inspection Test", TestType.Inspection, Colors.Crimson.ToSKColor()),
                new ComboBoxGridItem("Template Based Test", TestType.TemplateBased, Colors.Brown.ToSKColor()),
                new ComboBoxGridItem("Operational Test", TestType.Operational, Colors.Chartreuse.ToSKColor()),
                new ComboBoxGridItem("Probe Test", TestType.Probe, Colors.Lime.ToSKColor()),
                new ComboBoxGridItem("Signature Test", TestType.Signature, Colors.Azure.ToSKColor()),
                new ComboBoxGridItem("User Initiated Test", TestType.UserInitiated, Colors.Chocolate.ToSKColor()),
                new ComboBoxGridItem("Unspecified Test", TestType.Unspecified, Colors.DarkGray.ToSKColor())
            ], typeof(TestType)),
            new GridContextItem("Tree Test Type", GridDataType.Enum, ContextItemType.ItemDetails, true, backgroundColor, [
                new ComboBoxGridItem("BIT Test", TestType.BIT, Colors.Gold.ToSKColor()),
                new ComboBoxGridItem("Diagnostic Procedure Test", TestType.DiagnosticProc, Colors.AliceBlue.ToSKColor()),
                new ComboBoxGridItem("Effect Test", TestType.Effect, Colors.AntiqueWhite.ToSKColor()),
                new ComboBoxGridItem("Group Test", TestType.Group, Colors.Aquamarine.ToSKColor()),
                new ComboBoxGridItem("Hierarchical Test", TestType.Hierarchical, Colors.Bisque.ToSKColor()),
                new ComboBoxGridItem("Inspection Test", TestType.Inspection, Colors.Crimson.ToSKColor()),
                new ComboBoxGridItem("Template Based Test", TestType.TemplateBased, Colors.Brown.ToSKColor()),
                new ComboBoxGridItem("Operational Test", TestType.Operational, Colors.Chartreuse.ToSKColor()),
                new ComboBoxGridItem("Probe Test", TestType.Probe, Colors.Lime.ToSKColor()),
                new ComboBoxGridItem("Signature Test", TestType.Signature, Colors.Azure.ToSKColor()),
                new ComboBoxGridItem("User Initiated Test", TestType.UserInitiated, Colors.Chocolate.ToSKColor()),
                new ComboBoxGridItem("Unspecified Test", TestType.Unspecified, Colors.DarkGray.ToSKColor())
            ], typeof(TestType)),
            new GridContextItem("Description", GridDataType.String, ContextItemType.ItemDetails, false, headerBackground, 500),
            new GridContextItem("Prompt", GridDataType.String, ContextItemType.ItemDetails, false, headerBackground, 500)
        ];

        // The pass columns later show only the first passing outcome, while the fail columns join
        // every non-passing outcome.
        _testOutcomes =
        [
            new GridContextItem("Pass Outcome (Label)", GridDataType.String, ContextItemType.ItemDetails, false, headerBackground, 500),
            new GridContextItem("Pass Outcome (Description)", GridDataType.String, ContextItemType.ItemDetails, false, headerBackground, 500),
            new GridContextItem("Fail Outcome (Label)", GridDataType.String, ContextItemType.ItemDetails, false, headerBackground, 500),
            new GridContextItem("Fail Outcome (Description)", GridDataType.String, ContextItemType.ItemDetails, false, headerBackground, 500)
        ];
    }

    public TestViewSettings() : base() { }

    /// <summary>
    /// Adds the roots in this order: "Test Details", "Test Attributes" (only when the project has
    /// test attributes), then "Test Outcomes". Nothing is added when there is no diagnostic or
    /// design.
    /// </summary>
    public override void FillViewControlTree(List<GridViewTreeNode> rootList, 
        WorkbenchDiagnostic? diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
    {
        if(diagnostic == null) return;

        ProjectData? project = diagnostic.Design;
        if(project == null) return;

        GridViewTreeNode itemDetailsRoot = new()
        {
            Name = "Test Details",
        };
        rootList.Add(itemDetailsRoot);
        UpdateNode(itemDetailsRoot, _testDetails);

        // Null was already ruled out above, so this is true only when TestAttributes holds at
        // least one entry.
        if(project is { TestAttributes.Count: > 0 })
        { 
            GridViewTreeNode attributesRoot = new()
            {
                Name = "Test Attributes",
            };
            rootList.Add(attributesRoot);
            UpdateAttributesNode(attributesRoot, project.TestAttributes);
        }

        GridViewTreeNode outcomesRoot = new()
        {
            Name = "Test Outcomes",
        };
        rootList.Add(outcomesRoot);
        UpdateNode(outcomesRoot, _testOutcomes);
    }

    /// <summary>
    /// The three named roots toggle their whole child set. Any other node adds its GridContextItem
    /// to SelectedColumns or removes it, depending on its checked state.
    /// </summary>
    public override void TreeControlAfterCheck(GridViewTreeNode? node, WorkbenchDiagnostic? diagnostic)
    {
        if(diagnostic == null) return;

        ProjectData? project = diagnostic?.Design;
        if(project == null) return;

        if(node != null)
        {
            switch(node.Name)
            {
                case "Test Details":
                    AddRemoveChildren(node, _testDetails);
                    return;
                case "Test Attributes":
                    // This list is rebuilt from project.Attributes filtered by IsTestAttribute,
                    // not taken from project.TestAttributes, which FillViewControlTree used.
                    List<ValueTemplate> attributes =
                    [
                        ..from attribute in project.Attributes
                           where attribute.Entity.IsTestAttribute()
                           select attribute
                    ];
                    AddAttributeChildren(node, attributes, project);
                    return;
                case "Test Outcomes":
                    AddRemoveChildren(node, _testOutcomes);
                    return;
                default:
                    // Leaf nodes whose Item is not a GridContextItem are ignored.
                    if(node.Item is GridContextItem contextItem)
                    {
                        if(node.IsChecked)
                            SelectedColumns.Add(contextItem);
                        else
                            SelectedColumns.Remove(contextItem);
                    }
                    return;
            }
        }
    }

    /// <summary>
    /// Builds the fixed, editable name column at index 0, bound two-way to Values[0]. Its
    /// GridContextItem is stored in Tag, and the filter in RowIsNotFiltered matches on its "Test
    /// Name" column name.
    /// </summary>
    public override void InitializeGrid(DataGrid gridView)
    {
        GridContextItem nameItem = new("Test Name", GridDataType.String, ContextItemType.ItemDetails, false, Colors.Crimson.ToSKColor())
        {
            MaximumAutoColumnWidth = 500,
            MinimumColumnWidth = 200
        };

        DataGridTextColumn nameCol = new()
        {
            Header = nameItem.ColumnName,
            IsReadOnly = false,
            MinWidth = nameItem.MinimumColumnWidth,
            Binding = new Avalonia.Data.Binding("Values[0]") { Mode = Avalonia.Data.BindingMode.TwoWay },
            Tag = nameItem,
        };

        gridView.Columns.Add(nameCol);

        // Appends the remaining columns after the name column.
        BuildGridColumns(gridView);
    }

    /// <summary>
    /// Builds one row per selected test that passes the filter. rows, masks and rowObjects grow
    /// together, so entry i in each list describes the same test.
    /// </summary>
    public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic? diagnostic, string filter)
    {
        if (diagnostic == null) return;

        ProjectData? project = diagnostic.Design;
        if (project == null) return;

        // Returns without filling the grid when PreFill yields no filter column.
        PreFill(gridView, out int originalIndex, out GridContextItem? filterColumn);
        if (filterColumn == null) return;

        StringBuilder sb = new();

        SelectedTestCollection selectedTests = selectedObjects.Tests;

        // When hierarchy data or all tests are selected, adds each project test whose Instance_ID
        // equals the current hierarchy object's Model_Ext_ID. The Contains check keeps a test from
        // being added twice.
        if (selectedObjects.HierDataIsSelected || selectedObjects.AllTests)
        {
            foreach (Test test in project.Tests)
            {
                if (test.Instance_ID == selectedObjects.CurrentHierDataObject?.Model_Ext_ID && !selectedTests.Contains(test))
                {
                    selectedTests.Add(test);
                }
            }
        }

        // Counted after the additions above, so the tests that were just added are included.
        int count = selectedTests.Count;

        if (count <= 0) return;

        int numCols = SelectedColumns.Count;

        List<object[]> rows = new(count);
        List<bool[]> masks = new(count);
        List<object> rowObjects = new(count);

        for (int k = 0; k < count; k++)
        {
            Test? test = selectedTests[k];
            TestProcedure? tp = test?.Procedure;

            // A test rejected by the filter gets no row, mask or row object.
            if (!RowIsNotFiltered(test, filter, filterColumn, diagnostic)) continue;

            rowObjects.Add(test!);

            // Slot 0 holds the test and slot 1 its name, so SelectedColumns[j] lands in slot j+2.
            // For example, three selected columns give a five-slot row. The mask has one flag per
            // selected column.
            object[] values = new object[SelectedColumns.Count + 2];
            bool[] mask = new bool[SelectedColumns.Count];

            values[0] = test!;
            values[1] = test!.Name;

            for (int j = 0; j < numCols; j++)
            {
                // Uses grid column j+1 because column 0 is the name column. A null header becomes
                // "" and matches no case, so that slot stays null.
                string? colName = gridView.Columns[j + 1].Header?.ToString() ?? "";
                switch (SelectedColumns[j].ItemType)
                {
                    case ContextItemType.ItemDetails:
                        switch (colName)
                        {
                            case "Test Type":
                                // The mask flag is set even without a procedure; only the two enum
                                // columns ever set it.
                                if (tp != null) values[j + 2] = tp.TestType;
                                mask[j] = true;
                                break;

                            case "Tree Test Type":
                                if (tp != null) values[j + 2] = tp.TreeTestType;
                                mask[j] = true;
                                break;

                            case "Description":
                                values[j + 2] = test!.Description;
                                break;

                            case "Prompt":
                                values[j + 2] = test.Prompt;
                                break;

                            // The inner break leaves the foreach at the first passing outcome, and
                            // the outer break ends the case. If no outcome passes, the slot stays
                            // null.
                            case "Pass Outcome (Label)":
                                if (tp == null) break;

                                foreach(TestOutcome outcome in tp.Outcomes)
                                {
                                    if (outcome.IsPass)
                                    {
                                        values[j + 2] = outcome.Name;
                                        break;
                                    }
                                }
                                break;

                            case "Pass Outcome (Description)":
                                if (tp == null) break;

                                foreach(TestOutcome outcome in tp.Outcomes)
                                {
                                    if (outcome.IsPass)
                                    {
                                        values[j + 2] = outcome.Description;
                                        break;
                                    }
                                }
                                break;

                            // The shared builder is cleared before each use. For outcomes Pass, F1
                            // and F2 it yields "F1\r\nF2"; without a procedure the cell gets an
                            // empty string.
                            case "Fail Outcome (Label)":
                                sb.Clear();

                                if (tp != null)
                                    foreach (TestOutcome outcome in tp.Outcomes)
                                    {
                                        if (outcome.IsPass)
                                            continue;

                                        if (sb.Length > 0)
                                            sb.Append("\r\n");

                                        sb.Append(outcome.Name);
                                    }
                                values[j + 2] = sb.ToString();
                                break;

                            case "Fail Outcome (Description)":
                                sb.Clear();

                                if (tp != null)
                                    foreach (TestOutcome outcome in tp.Outcomes)
                                    {
                                        if (outcome.IsPass)
                                            continue;

                                        if (sb.Length > 0)
                                            sb.Append("\r\n");

                                        sb.Append(outcome.Description);
                                    }
                                values[j + 2] = sb.ToString();
                                break;
                        }
                        break;
                    // The attribute is looked up by the column header. If the test has no
                    // attribute with that name, the slot stays null.
                    case ContextItemType.Attribute:
                        Attr? attr = test!.Attributes.FindAttibuteByName(colName);
                        if (attr != null)
                            values[j + 2] = attr.Value?.AttrValue;
                        break;
                }
            }
            rows.Add(values);
            masks.Add(mask);
        }
        // Receives the parallel row, object and mask lists built above.
        PostFillAndSelect(gridView, rows, rowObjects, filterColumn, originalIndex, masks);
    }

    /// <summary>
    /// Returns true to keep a row. Any missing input, non-Test row or blank filter keeps it. Only
    /// the Test Name, Test Type, Tree Test Type and Description columns filter, by case-insensitive
    /// substring. For example, the name "Pump BIT" with filter "bit" is kept.
    /// </summary>
    public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem? item, WorkbenchDiagnostic? diagnostic)
    {
        if (diagnostic == null) return true;
        if (item == null) return true;
        if (string.IsNullOrWhiteSpace(filter)) return true;

        string filterLower = filter.ToLower();

        string columnName = item.ColumnName;
        if (rowobject is not Test test) return true;
        TestProcedure? tp = test.Procedure;

        switch (columnName)
        {
            case "Test Name":
                return test.Name.ToLower().Contains(filterLower, StringComparison.CurrentCultureIgnoreCase);

            case "Test Type":
                // Without a ValueToString delegate or a procedure, every row is kept; a null
                // display string also keeps the row.
                if (item.ValueToString != null && tp != null)
                {
                    string? value = item.ValueToString(tp.TestType);
                    if (value == null) return true;
                    else return value.ToLower().Contains(filterLower, StringComparison.CurrentCultureIgnoreCase);
                }
                else
                    return true;

            case "Tree Test Type":
                if (item.ValueToString != null && tp != null)
                {
                    string? value = item.ValueToString(tp.TreeTestType);
                    if (value == null) return true;
                    else return value.ToLower().Contains(filterLower, StringComparison.CurrentCultureIgnoreCase);
                }
                else
                    return true;

            // Matches against the procedure's Description, while the grid's Description column
            // shows test.Description. An empty or whitespace description keeps the row.
            case "Description":
                if (tp?.Description != null && !string.IsNullOrWhiteSpace(tp.Description))
                    return tp.Description.Contains(filterLower, StringComparison.CurrentCultureIgnoreCase);
                return true;

            default:
                return true;
        }
    }

    /// <summary>
    /// Only "Test Name" and "Description" with string values are written to the test; other detail
    /// columns and non-string values are ignored. Attribute columns are written through
    /// UpdateAttribute with the project.
    /// </summary>
    public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem? contextItem, object? value, WorkbenchDiagnostic? diagnostic)
    {
        if (diagnostic == null) return;

        ProjectData? project = diagnostic?.Design;
        if (project == null) return;

        if (contextItem == null) return;
        if (selectedObject is not Test test) return;

        string? columnName = contextItem.ColumnName;

        switch (contextItem.ItemType)
        {
            case ContextItemType.ItemDetails:
                if (columnName.Equals("Test Name") && value is string testName)
                {
                    test.Name = testName;
                    project.UpdateRequired = true;
                }
                else if (columnName.Equals("Description") && value is string description)
                {
                    test.Description = description;
                    project.UpdateRequired = true;
                }
                break;
            case ContextItemType.Attribute:
                UpdateAttribute(contextItem, test.Attributes, value, project);
                break;
        }
    }

    /// <summary>
    /// For detail columns, only the row's display value is changed. For attribute columns it also
    /// calls UpdateAttribute, then reads the stored attribute back so the cell shows the value
    /// actually kept, or is left unchanged if the lookup finds nothing.
    /// </summary>
    public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem? contextItem, object? value, WorkbenchDiagnostic? diagnostic)
    {
        if (diagnostic == null) return;

        ProjectData? project = diagnostic?.Design;
        if (project == null) return;

        if (contextItem == null) return;
        if (selectedObject is not Test test) return;

        string? columnName = contextItem.ColumnName;
        switch (contextItem.ItemType)
        {
            case ContextItemType.ItemDetails:
                if (columnName.Equals("Test Name") && value is string testName)
                    dynamicRow.UpdateValue(columnName, testName);
                else if (columnName.Equals("Description") && value is string description)
                    dynamicRow.UpdateValue(columnName, description);
                break;
            case ContextItemType.Attribute:
                UpdateAttribute(contextItem, test.Attributes, value, project);
                Attr? attr = test.Attributes.FindAttibuteByName(contextItem.ColumnName);
                if (attr != null)
                    dynamicRow.UpdateValue(contextItem.ColumnName, attr.Value?.AttrValue);
                break;
        }

    }

    public override void DeleteContent(WorkbenchDiagnostic diagnostic,
        DataGrid gridView)
    {
    }

}
