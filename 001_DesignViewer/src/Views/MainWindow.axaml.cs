using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Path = Avalonia.Controls.Shapes.Path;

namespace DesignViewer.Views;

public partial class MainWindow : Window
{
    private static readonly string[] DockChromePathNames =
    {
        "PART_ClosePath",
        "PART_PinPath",
        "PART_MenuPath",
        "PART_MaximizeRestorePath"
    };

    private readonly HashSet<Path> _fixedPaths = new();
    private bool _iconFixPending;

    public MainWindow()
    {
        InitializeComponent();
        // LayoutUpdated fires only when layout actually changed. Debouncing via
        // _iconFixPending means this won't loop continuously.
        this.Main_DockControl.LayoutUpdated += OnDockLayoutUpdated;
    }

    private void OnDockLayoutUpdated(object? sender, System.EventArgs e)
    {
        // Layout changes during the 200ms wait fold into the one pending run.
        if (_iconFixPending) return;
        _iconFixPending = true;
        // Small deferral lets any pending layout pass settle before we re-apply our values.
        DispatcherTimer.RunOnce(() =>
        {
            FixDockChromeIcons();
            // Cleared only after the fix, so the layout pass that the new values trigger schedules
            // one more run. That run finds every path in _fixedPaths and changes nothing, which
            // ends the cycle.
            _iconFixPending = false;
        }, System.TimeSpan.FromMilliseconds(200));
    }

    /// <summary>
    /// Sized to the primary screen's work area (excludes taskbar) with primary screen scaling accounted for.
    /// Window opens at the top-left corner of the screen.
    /// </summary>
    protected override void OnOpened(System.EventArgs e)
    {
        base.OnOpened(e);

        var screen = Screens.Primary ?? Screens.ScreenFromWindow(this);
        // With no screen found, the window keeps its default size and position.
        if (screen == null) return;

        var workingArea = screen.WorkingArea;
        var scaling = screen.Scaling;

        Position = new Avalonia.PixelPoint(workingArea.X, workingArea.Y);
        // Position is in device pixels, but Width and Height are in scaled units. A 2560x1400 work
        // area at scaling 1.25 gives 2048x1120.
        Width = workingArea.Width / scaling;
        Height = workingArea.Height / scaling;
    }

    /// <summary>
    /// Restores a uniform stretch and a dark fill on the dock chrome button paths
    /// (close, pin, menu, maximize/restore), sizes them to fit a 12px icon box and
    /// forces the enclosing Viewboxes to 12x12. Each path is fixed only once.
    /// </summary>
    public void FixDockChromeIcons()
    {
        // One brush is shared by every path fixed in this call.
        var intended = new SolidColorBrush(Color.Parse("#333333"));
        var targets = this.GetVisualDescendants().OfType<Path>();
        foreach (var path in targets)
        {
            if (string.IsNullOrEmpty(path.Name)) continue;
            if (!DockChromePathNames.Contains(path.Name)) continue;
            if (_fixedPaths.Contains(path)) continue;

            // Local values override the theme's style setters.
            path.SetValue(Shape.StretchProperty, Stretch.Uniform);
            path.SetValue(Shape.FillProperty, intended);
            if (path.Name == "PART_MenuPath")
            {
                // Restore a down-caret so the dropdown button isn't an empty box.
                path.SetValue(Path.DataProperty, StreamGeometry.Parse("M 0,0 L 10,0 L 5,6 Z"));
            }

            if (path.Parent is Viewbox vb)
            {
                // Aspect = geometry width/height, so the icon is scaled to 12px along
                // its longer side.
                var bounds = path.Data?.Bounds;
                if (bounds is { Width: > 0, Height: > 0 } b)
                {
                    // The down-caret's bounds are 10x6, so aspect is about 1.67 and the path gets
                    // 12 wide by 7.2 high.
                    var aspect = b.Width / b.Height;
                    if (aspect >= 1) { path.SetValue(Layoutable.WidthProperty, 12.0); path.SetValue(Layoutable.HeightProperty, 12.0 / aspect); }
                    else { path.SetValue(Layoutable.WidthProperty, 12.0 * aspect); path.SetValue(Layoutable.HeightProperty, 12.0); }
                }
                else
                {
                    // Null geometry, or a zero width or height such as a flat line, would make the
                    // aspect zero or infinite, so a plain 12x12 box is used instead.
                    path.SetValue(Layoutable.WidthProperty, 12.0);
                    path.SetValue(Layoutable.HeightProperty, 12.0);
                }
                path.SetValue(Layoutable.MarginProperty, new Avalonia.Thickness(0));
            }
            else if (path.Parent is Button)
            {
                path.SetValue(Layoutable.WidthProperty, 10.0);
                path.SetValue(Layoutable.HeightProperty, 10.0);
                path.SetValue(Layoutable.MarginProperty, new Avalonia.Thickness(-3, 0, 0, 0));
            }

            path.InvalidateMeasure();

            Visual? ancestor = path.GetVisualParent();
            while (ancestor != null)
            {
                if (ancestor is Viewbox ancestorVb)
                {
                    // Force the enclosing icon box to exactly 12x12 so the inner path
                    // can't inflate it.
                    ancestorVb.SetValue(Layoutable.WidthProperty, 12.0);
                    ancestorVb.SetValue(Layoutable.HeightProperty, 12.0);
                    ancestorVb.SetValue(Layoutable.MarginProperty, new Avalonia.Thickness(0));
                    ancestorVb.InvalidateMeasure();
                    ancestorVb.InvalidateArrange();
                }
                if (ancestor is Layoutable l) l.InvalidateMeasure();
                // The walk stops at the dock chrome host, so invalidation never climbs to the
                // window itself.
                if (ancestor is Dock.Avalonia.Controls.ToolChromeControl) break;
                if (ancestor is Dock.Avalonia.Controls.DocumentControl) break;
                ancestor = ancestor.GetVisualParent();
            }
            _fixedPaths.Add(path);
        }
    }
}
