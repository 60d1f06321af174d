/*
 * Tests for the grid view settings, which build and fill an Avalonia DataGrid. Each test builds a
 * design, a selection and a diagnostic, gets the settings for one contents type from
 * ViewSettingsCollection.Find, and shows the grid in a headless window. It then calls
 * InitializeGrid before FillGrid and checks the DynamicRow values, column headers or drawn pixels.
 * Option tests fill the view tree, tick a node and pass it to TreeControlAfterCheck, then rebuild
 * the columns and refill the rows. Edit tests call UpdateCell and then UpdateObject, and check the
 * row and the edited object separately.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Controls.GridView;
using EVRALIX.Controls.GridView.ViewSettings;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Defaults;
using EVRALIX.Workbench.Reports;
using EVRALIX.Workbench.Session.Report;
using SkiaSharp;
using Xunit;

namespace DesignViewer.Tests.Controls;

public class GridViewTests
{
    /// <summary>
    /// The nets grid as the design view sets it up: the settings found for the contents type build
    /// the columns, then fill the rows from the selection.
    /// </summary>
    private static (Window, DataGrid) ShowNets(string filter, params string[] netNames)
    {
        (Window window, DataGrid grid, _, _, _) = ShowNetsGrid(filter, netNames);
        // Only the window and grid are returned; the tests that need the settings, selection or
        // diagnostic call ShowNetsGrid directly.
        return (window, grid);
    }

    /// <summary>
    /// Returns the settings, selection and diagnostic as well, so a test can change options or net
    /// data after the first fill and then refill the same grid.
    /// </summary>
    private static (Window, DataGrid, AbstractViewSettings, SelectedObjectCollection2, WorkbenchDiagnostic) ShowNetsGrid(string filter, params string[] netNames)
    {
        ProjectData design = new ProjectData();
        SelectedObjectCollection2 selection = new SelectedObjectCollection2();
        foreach (string name in netNames)
        {
            // IDs follow the running count, so "PUMP_PWR" gets 1 and "GND" gets 2. Each net goes
            // into both the design and the selection, and FillGrid is given the selection.
            Net net = new Net { ID = design.Nets.Count + 1, Name = name };
            design.Nets.Add(net);
            selection.Nets.Add(net);
        }
        // The settings are handed this diagnostic, which carries the design.
        WorkbenchDiagnostic diagnostic = new WorkbenchDiagnostic { Design = design };

        DataGrid grid = new DataGrid();
        Window window = new Window { Width = 600, Height = 300, Content = grid };
        // The window is shown before the settings touch the grid, so the grid is in a live visual
        // tree when CaptureRenderedFrame runs later.
        window.Show();

        // InitializeGrid must run before FillGrid so the columns exist before rows are set. The
        // filter string is passed straight through to FillGrid.
        AbstractViewSettings settings = new ViewSettingsCollection().Find(GridContentsType.Nets);
        settings.InitializeGrid(grid);
        settings.FillGrid(grid, selection, diagnostic, filter);
        return (window, grid, settings, selection, diagnostic);
    }

    [AvaloniaFact]
    public void Nets_grid_draws_one_named_row_per_selected_net()
    {
        (Window window, DataGrid grid) = ShowNets("", "PUMP_PWR", "GND");

        // The frame is taken after the rows are filled, so it holds the drawn header and rows.
        var frame = window.CaptureRenderedFrame()!;

        // ItemsSource must be a sequence of DynamicRow, and its order is compared with the order
        // the nets were selected in.
        DynamicRow[] rows = Assert.IsAssignableFrom<IEnumerable<DynamicRow>>(grid.ItemsSource).ToArray();
        Assert.Equal(new object[] { "PUMP_PWR", "GND" }, rows.Select(r => r.GetValue("Net Name")));
        Assert.Equal("Net Name", grid.Columns[0].Header);
        // Text of the header and the two rows lies in the name column's first 100 pixels.
        Assert.True(FrameProbe.CountNonWhite(frame, new PixelRect(0, 0, 200, 100)) > 100);
    }

    [AvaloniaFact]
    public void Filter_text_keeps_only_the_nets_whose_name_contains_it()
    {
        (Window window, DataGrid grid) = ShowNets("pump", "PUMP_PWR", "GND", "PUMP_RET");

        // The lower-case filter "pump" keeps "PUMP_PWR" and "PUMP_RET" and drops "GND". This shows
        // that matching ignores case.
        DynamicRow[] rows = Assert.IsAssignableFrom<IEnumerable<DynamicRow>>(grid.ItemsSource).ToArray();
        Assert.Equal(new object[] { "PUMP_PWR", "PUMP_RET" }, rows.Select(r => r.GetValue("Net Name")));
    }

    [AvaloniaFact]
    public void Checking_the_net_details_group_adds_its_columns_and_lists_each_port()
    {
        (Window window, DataGrid grid, AbstractViewSettings settings, SelectedObjectCollection2 selection, WorkbenchDiagnostic diagnostic) = ShowNetsGrid("", "PUMP_PWR");
        // The ports are added after the first fill, so they can only appear through the refill
        // below.
        selection.Nets[0].Ports.Add(new Port { Name = "OUT" });
        selection.Nets[0].Ports.Add(new Port { Name = "IN" });
        // FillViewControlTree fills this list with the option groups, and the test takes the first
        // one as the net details group.
        List<GridViewTreeNode> options = new();
        settings.FillViewControlTree(options, diagnostic, new SelectedObjectGridContextTypeCollection());

        // As the design view does when an option box is ticked: the settings take the check, the
        // columns are rebuilt, the rows refilled.
        options[0].IsChecked = true;
        settings.TreeControlAfterCheck(options[0], diagnostic);
        // BuildGridColumns rebuilds the columns of a grid that is already set up, so the newly
        // checked group's columns are added.
        settings.BuildGridColumns(grid);
        settings.FillGrid(grid, selection, diagnostic, "");

        // Ticking the group adds three columns after "Net Name", in this order.
        Assert.Equal(new object[] { "Net Name", "Parent Assembly", "Assembly Context", "Ports" }, grid.Columns.Select(c => c.Header));
        // Checking a group node also checks each of its child options.
        Assert.All(options[0].Children, c => Assert.True(c.IsChecked));
        DynamicRow row = Assert.Single(Assert.IsAssignableFrom<IEnumerable<DynamicRow>>(grid.ItemsSource));
        // The ports are joined with CRLF in the order they were added. Each carries only a name,
        // and each still gets a "<Unknown Object>::" prefix.
        Assert.Equal("<Unknown Object>::OUT\r\n<Unknown Object>::IN", row.GetValue("Ports"));
    }

    /// <summary>
    /// This is a plain Fact with no window, because only the option tree is built and no grid is
    /// shown.
    /// </summary>
    [Fact]
    public void A_design_with_item_attributes_only_offers_them_in_the_object_attributes_group()
    {
        ProjectData design = new ProjectData();
        // An item attribute named "Supplier" is added; ValueTemplate's last argument is that name.
        design.ItemAttributes.Add(new ValueTemplate(1, "", "Supplier"));
        List<GridViewTreeNode> options = new();

        new ViewSettingsCollection().Find(GridContentsType.Objects).FillViewControlTree(options, new WorkbenchDiagnostic { Design = design }, new SelectedObjectGridContextTypeCollection());

        // There must be exactly one group named "Object Attributes", and the attribute must be its
        // only child.
        GridViewTreeNode attributes = Assert.Single(options, o => o.Name == "Object Attributes");
        Assert.Equal("Supplier", Assert.Single(attributes.Children).Name);
    }

    [AvaloniaFact]
    public void Test_details_grid_skips_a_test_without_a_procedure_and_lists_the_others()
    {
        ProjectData design = new ProjectData();
        SelectedObjectCollection2 selection = new SelectedObjectCollection2();
        selection.TestDetails.Add(new TestDetails(new Test { ID = 1, Name = "Draft check" }));
        // Only the second test is built with the true argument, and the single remaining row shows
        // that the plain first test is left out.
        selection.TestDetails.Add(new TestDetails(new Test(true) { ID = 2, Name = "Fuse check" }));
        WorkbenchDiagnostic diagnostic = new WorkbenchDiagnostic { Design = design };

        DataGrid grid = new DataGrid();
        Window window = new Window { Width = 600, Height = 300, Content = grid };
        window.Show();
        AbstractViewSettings settings = new ViewSettingsCollection().Find(GridContentsType.TestsDetails);
        settings.InitializeGrid(grid);
        settings.FillGrid(grid, selection, diagnostic, "");

        DynamicRow row = Assert.Single(Assert.IsAssignableFrom<IEnumerable<DynamicRow>>(grid.ItemsSource));
        Assert.Equal("Fuse check", row.GetValue("Test Name"));
    }

    [AvaloniaFact]
    public void Editing_a_parameter_behavior_taken_from_a_test_attribute_stores_it_in_that_attribute()
    {
        Test test = new Test(true) { ID = 1, Name = "Fuse check" };
        Attr behavior = new Attr(new ValueTemplate(1, "", "Behavior"), PrimType.String);
        ((PrimitiveValue)behavior.Value).Values[0].Value = "Normal";
        test.Attributes.Add(behavior);
        TestDetails details = new TestDetails(test);
        SelectedObjectCollection2 selection = new SelectedObjectCollection2();
        selection.TestDetails.Add(details);
        WorkbenchDiagnostic diagnostic = new WorkbenchDiagnostic { Design = new ProjectData() };
        // The defaults take the parameter behavior from the attribute named "Behavior", which
        // matches the template name used above.
        diagnostic.TestDefaults = new TestDefaults { ParameterBehaviorSource = ParameterBehaviorSource.DefinedByAttribute, ParameterAttribute = "Behavior" };
        DataGrid grid = new DataGrid();
        new Window { Width = 600, Height = 300, Content = grid }.Show();
        AbstractViewSettings settings = new ViewSettingsCollection().Find(GridContentsType.TestsDetails);
        // The column is added to SelectedColumns before InitializeGrid, so it is among the columns
        // that get built.
        GridContextItem column = TestDetailsViewSettings.GuidedTroubleshootingDetails.Single(c => c.ColumnName == "Parameter Behavior");
        settings.SelectedColumns.Add(column);
        settings.InitializeGrid(grid);
        settings.FillGrid(grid, selection, diagnostic, "");
        DynamicRow row = Assert.Single(Assert.IsAssignableFrom<IEnumerable<DynamicRow>>(grid.ItemsSource));

        // UpdateObject writes the enum value to the test. The refill then rebuilds the rows from
        // the objects, so the value read below must come from the stored attribute, not from the
        // cell.
        settings.UpdateObject(row, details, column, TestParameterBehavior.EnterParameterValues, diagnostic);
        settings.FillGrid(grid, selection, diagnostic, "");

        // The rows are read again because FillGrid replaced what ItemsSource holds.
        row = Assert.Single(Assert.IsAssignableFrom<IEnumerable<DynamicRow>>(grid.ItemsSource));
        Assert.Equal(TestParameterBehavior.EnterParameterValues, row.GetValue("Parameter Behavior"));
    }

    [Fact]
    public void Selecting_a_report_configuration_offers_the_report_configurations_grid()
    {
        SelectedObjectCollection2 selection = new SelectedObjectCollection2();
        // The flag adds TestResultReferences, which comes first in the enumerated types.
        selection.GridContextTypes.HasTestResultReferences = true;
        // Adding a SessionReportOptions object is what adds ReportConfigurations to the offered
        // grid types.
        selection.AddDesignViewerObject(new SessionReportOptions { Name = "Session" }, new ProjectData(), false);

        Assert.Equal(new[] { GridContentsType.TestResultReferences, GridContentsType.ReportConfigurations }, selection.GridContextTypes);
        selection.GridContextTypes.HasTestResultReferences = false;
        // Clearing the flag removes only its own type and leaves ReportConfigurations.
        Assert.Equal(new[] { GridContentsType.ReportConfigurations }, selection.GridContextTypes);
    }

    /// <summary>
    /// The report configurations grid with every report detail column ticked, showing one report.
    /// </summary>
    private static (AbstractViewSettings, DynamicRow, WorkbenchDiagnostic) ShowReportRow(SessionReportOptions report)
    {
        SelectedObjectCollection2 selection = new SelectedObjectCollection2();
        // Unlike the nets helper, the report is added through AddDesignViewerObject, which also
        // sets the selection's grid context types.
        selection.AddDesignViewerObject(report, new ProjectData(), false);
        WorkbenchDiagnostic diagnostic = new WorkbenchDiagnostic { Design = new ProjectData() };
        DataGrid grid = new DataGrid();
        new Window { Width = 600, Height = 300, Content = grid }.Show();
        AbstractViewSettings settings = new ViewSettingsCollection().Find(GridContentsType.ReportConfigurations);
        List<GridViewTreeNode> options = new();
        // The selection's own context types are passed, not a fresh empty collection.
        settings.FillViewControlTree(options, diagnostic, selection.GridContextTypes);
        // The first option group is ticked before InitializeGrid, so the report detail columns are
        // built along with the rest.
        options[0].IsChecked = true;
        settings.TreeControlAfterCheck(options[0], diagnostic);
        settings.InitializeGrid(grid);
        settings.FillGrid(grid, selection, diagnostic, "");
        // Exactly one row is expected, for the single report added.
        return (settings, Assert.Single(Assert.IsAssignableFrom<IEnumerable<DynamicRow>>(grid.ItemsSource)), diagnostic);
    }

    [AvaloniaFact]
    public void Report_grid_shows_the_type_of_each_report_configuration()
    {
        (_, DynamicRow row, _) = ShowReportRow(new SessionReportOptions { Name = "Session" });

        // The cell holds the ReportType enum value itself, not its text.
        Assert.Equal(ReportType.SessionReport, row.GetValue("Report Type"));
    }

    [AvaloniaFact]
    public void Ticking_save_xml_report_in_the_report_grid_sets_it_on_the_configuration()
    {
        SessionReportOptions report = new SessionReportOptions { Name = "Session" };
        (AbstractViewSettings settings, DynamicRow row, WorkbenchDiagnostic diagnostic) = ShowReportRow(report);
        GridContextItem saveXml = ReportConfigurationViewSettings.ReportConfigurationDetails.Single(c => c.ColumnName == "Save Xml Report");

        // UpdateCell changes only the row and UpdateObject changes only the report, so each assert
        // below checks one of the two calls.
        settings.UpdateCell(row, report, saveXml, true, diagnostic);
        settings.UpdateObject(row, report, saveXml, true, diagnostic);

        Assert.True(report.SaveXmlReport);
        Assert.Equal(true, row.GetValue("Save Xml Report"));
    }

    [Fact]
    public void Report_configurations_have_one_settings_object_and_find_returns_it()
    {
        ViewSettingsCollection collection = new ViewSettingsCollection();

        // The collection is enumerable and must hold exactly one settings object for
        // ReportConfigurations, and Find must return that same instance.
        AbstractViewSettings reports = Assert.Single(collection, s => s.ContentsType == GridContentsType.ReportConfigurations);
        Assert.Same(reports, collection.Find(GridContentsType.ReportConfigurations));
    }

    [Fact]
    public void A_child_added_under_a_leaf_classification_item_joins_the_column_choices()
    {
        Classification material = new Classification { Name = "Material" };
        ClassificationItem walls = new ClassificationItem { Name = "Walls" };
        material.ChildItems.Add(walls);
        // The column is built from the classification before "Brick" exists.
        GridContextItem column = new GridContextItem(material);

        // ParentItem is set by hand, and the later child still shows up in the column's choices.
        walls.ChildItems.Add(new ClassificationItem { Name = "Brick", ParentItem = walls });

        // A nested item's text is its path joined with "|", giving "Walls|Brick".
        Assert.Equal(new[] { "Walls", "Walls|Brick" }, column.ComboBoxItems.Select(c => c.Text));
    }

    [Fact]
    public void Text_that_is_no_color_typed_into_a_message_color_cell_leaves_the_color_as_it_was()
    {
        EVRALIX.Workbench.PopupMessages.Message message = new EVRALIX.Workbench.PopupMessages.Message();
        SKColor before = message.CaptionTextColor;
        GridContextItem column = MessageViewSettings.MessageCaptionDetails.Single(c => c.ColumnName == "Caption Text Color");
        // The row is built by hand. The value array holds the old color, the map points "Caption
        // Text Color" to index 0, the second map is empty, and the message is the row's object.
        DynamicRow row = new DynamicRow(new object[] { before }, new Dictionary<string, int> { ["Caption Text Color"] = 0 }, new Dictionary<int, string>(), message);
        WorkbenchDiagnostic diagnostic = new WorkbenchDiagnostic { Design = new ProjectData() };
        MessageViewSettings settings = new MessageViewSettings();

        // "not a color" cannot be read as a color, so both calls must leave the old value in
        // place.
        settings.UpdateCell(row, message, column, "not a color", diagnostic);
        settings.UpdateObject(row, message, column, "not a color", diagnostic);

        Assert.Equal(before, row.GetValue("Caption Text Color"));
        Assert.Equal(before, message.CaptionTextColor);
    }
}
