using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Controls.GridView;
using EVRALIX.Controls.GridView.ViewSettings;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Workbench;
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
        ProjectData design = new ProjectData();
        SelectedObjectCollection2 selection = new SelectedObjectCollection2();
        foreach (string name in netNames)
        {
            Net net = new Net { ID = design.Nets.Count + 1, Name = name };
            design.Nets.Add(net);
            selection.Nets.Add(net);
        }
        WorkbenchDiagnostic diagnostic = new WorkbenchDiagnostic { Design = design };

        DataGrid grid = new DataGrid();
        Window window = new Window { Width = 600, Height = 300, Content = grid };
        window.Show();

        AbstractViewSettings settings = new ViewSettingsCollection().Find(GridContentsType.Nets);
        settings.InitializeGrid(grid);
        settings.FillGrid(grid, selection, diagnostic, filter);
        return (window, grid);
    }

    [AvaloniaFact]
    public void Nets_grid_draws_one_named_row_per_selected_net()
    {
        (Window window, DataGrid grid) = ShowNets("", "PUMP_PWR", "GND");

        var frame = window.CaptureRenderedFrame()!;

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

        DynamicRow[] rows = Assert.IsAssignableFrom<IEnumerable<DynamicRow>>(grid.ItemsSource).ToArray();
        Assert.Equal(new object[] { "PUMP_PWR", "PUMP_RET" }, rows.Select(r => r.GetValue("Net Name")));
    }
}
