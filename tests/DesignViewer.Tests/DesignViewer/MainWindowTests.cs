/*
 * Tests application start-up and the hub's OpenDesignFile. The start-up test runs App
 * initialization under a classic desktop lifetime and checks the main window, the hub and its dock
 * layout. The other two tests open a temp .pd file through a new MainWindowViewModel. They collect
 * errors by replacing the static ErrorMessages.ErrorHandler, which their finally blocks reset to
 * null so later tests are not affected.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using DesignViewer.ViewModels;
using DesignViewer.Views;
using Dock.Model.Controls;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Xml;
using Xunit;

namespace DesignViewer.Tests.DesignViewer;

public class MainWindowTests
{
    private static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "Project", "Data", "PumpStation.xml");

    [AvaloniaFact]
    public void AppStartsTheMainWindowOnTheHubWithTheDockLayout()
    {
        var lifetime = new ClassicDesktopStyleApplicationLifetime();
        // The lifetime is assigned before initialization because
        // OnFrameworkInitializationCompleted creates the main window through it, as the MainWindow
        // check below relies on.
        var app = new eXpress_Design_Viewer.App { ApplicationLifetime = lifetime };

        app.OnFrameworkInitializationCompleted();

        MainWindow window = Assert.IsType<MainWindow>(lifetime.MainWindow);
        MainWindowViewModel hub = Assert.IsType<MainWindowViewModel>(window.DataContext);
        IRootDock root = Assert.IsAssignableFrom<IRootDock>(hub.DockLayout);
        // Before any design is open, the root dock shows the Home dockable, which holds
        // MainLayout; diagnostics are unavailable and the title carries no file name.
        HomeViewModel home = Assert.IsType<HomeViewModel>(root.ActiveDockable);
        Assert.Equal("Home", home.Id);
        Assert.Contains(home.VisibleDockables!, d => d.Id == "MainLayout");
        Assert.Equal("eXpress Design Viewer", hub.Title);
        Assert.False(hub.IsDiagnosticsAvailable);

        window.Show();
        // Once shown, the dock control named Main_DockControl holds the very layout object the hub
        // built, not a copy.
        Assert.Same(hub.DockLayout, window.FindControl<Dock.Avalonia.Controls.DockControl>("Main_DockControl")!.Layout);
        window.Close();
    }

    [AvaloniaFact]
    public void OpeningASavedDesignAddsADocumentWhoseTreeListsItsObjects()
    {
        var errors = new List<string>();
        // The handler is static, so any error raised while loading fails Assert.Empty; it must be
        // reset in finally.
        ErrorMessages.ErrorHandler = (message, title) => errors.Add(title + ": " + message);
        string file = Path.Combine(Path.GetTempPath(), "PumpStation-" + Guid.NewGuid().ToString("N") + ".pd");
        try
        {
            ProjectData.LoadXML(Sample).Save(file, false, false);
            var hub = new MainWindowViewModel();

            DesignDocumentViewModel? document = hub.OpenDesignFile(file);

            Assert.Empty(errors);
            Assert.NotNull(document);
            Assert.Same(document, hub.ActiveDocument);
            // The document is found by walking root, Home, the single proportional dock and the
            // single document dock; each Single fails if the layout gains a second dock of that
            // kind.
            Assert.Contains(document, ((IRootDock)hub.DockLayout!).VisibleDockables!
                .OfType<HomeViewModel>().Single().VisibleDockables!.OfType<IProportionalDock>().Single()
                .VisibleDockables!.OfType<IDocumentDock>().Single().VisibleDockables!);
            Assert.True(hub.IsDiagnosticsAvailable);
            // Opening a design enables diagnostics and appends the file name without extension to
            // the title.
            Assert.Equal("eXpress Design Viewer - " + Path.GetFileNameWithoutExtension(file), hub.Title);

            var components = document.ProjectNodes.Single(n => n.Text == "COMPONENTS");
            components.IsExpanded = true;
            // Order() sorts the names because the order of tree children is not what is being
            // checked.
            Assert.Equal(new[] { "Pump", "Valve" }, components.Children.Select(c => c.Text).Order());
            var nets = document.ProjectNodes.Single(n => n.Text == "NETS");
            nets.IsExpanded = true;
            Assert.Equal("Water Line", Assert.Single(nets.Children).Text);
        }
        finally
        {
            ErrorMessages.ErrorHandler = null;
            File.Delete(file);
        }
    }

    [AvaloniaFact]
    public void OpeningAFileThatIsNoDesignAddsNoDocument()
    {
        var errors = new List<string>();
        ErrorMessages.ErrorHandler = (message, title) => errors.Add(title);
        string file = Path.Combine(Path.GetTempPath(), "NotADesign-" + Guid.NewGuid().ToString("N") + ".pd");
        try
        {
            // Plain text under a .pd name is used as the file that cannot load as a design.
            File.WriteAllText(file, "not a design");
            var hub = new MainWindowViewModel();

            Assert.Null(hub.OpenDesignFile(file));

            Assert.NotEmpty(errors);
            // A failed open returns null, reports through the error handler and leaves the hub
            // with no document and its plain title.
            Assert.Null(hub.ActiveDocument);
            Assert.Equal("eXpress Design Viewer", hub.Title);
        }
        finally
        {
            ErrorMessages.ErrorHandler = null;
            File.Delete(file);
        }
    }
}
