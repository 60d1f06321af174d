/*
 * Tests the design document view inside a real headless window. The constructor saves the XML
 * sample as a .pd file in the temp folder and opens it through the hub. It then makes the
 * resulting document the view's DataContext and shows the window; Dispose closes the window and
 * deletes the file. Each test drives the view as a user would, mostly by selecting tree nodes
 * through SelectComponents. It then checks the document view model, the rendered frame, the
 * redline list or the hub's active document.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using DesignViewer.Commenting;
using DesignViewer.Tests.Controls;
using DesignViewer.ViewModels;
using DesignViewer.Views;
using EVRALIX.Controls.GridView;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Viewers;
using Xunit;

namespace DesignViewer.Tests.DesignViewer;

/// <summary>
/// The design document as the program shows it: a saved design (two components on a line and an
/// assembly holding a sensor) opened through the hub, its view in the main window.
/// </summary>
public sealed class DesignDocumentViewTests : IDisposable
{
    /// <summary>
    /// The sample is read from the test output folder, so it has to be copied there with the build.
    /// </summary>
    private static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "Project", "Data", "Plant.xml");
    /// <summary>
    /// The GUID in the name gives each test instance its own design file, so tests never share or
    /// overwrite one.
    /// </summary>
    private readonly string _file = Path.Combine(Path.GetTempPath(), "Plant-" + Guid.NewGuid().ToString("N") + ".pd");
    private readonly MainWindowViewModel _hub = new();
    private readonly DesignDocumentViewModel _document;
    private readonly DesignDocumentView _view;
    private readonly Window _window;

    public DesignDocumentViewTests()
    {
        // The XML sample is converted into a saved design first because the hub opens the saved
        // .pd file, so this must happen before OpenDesignFile.
        ProjectData.LoadXML(Sample).Save(_file, false, false);
        // The null-forgiving operator assumes the open succeeds; if it returned null, every test
        // would fail on its first use of _document.
        _document = _hub.OpenDesignFile(_file)!;
        _view = new DesignDocumentView { DataContext = _document };
        // The window's DataContext is the hub while the view keeps its own document DataContext;
        // showing the window lets the headless platform lay out and render, which the drawing test
        // captures.
        _window = new Window { Width = 1000, Height = 800, Content = _view, DataContext = _hub };
        _window.Show();
    }

    public void Dispose()
    {
        // The redline file written by the batch-change test is deleted in that test's own finally
        // block, not here.
        _window.Close();
        File.Delete(_file);
    }

    private void SelectComponents(params string[] names)
    {
        // The folder is taken from the view's current DataContext rather than _document, so after
        // a test swaps in a reopened document the selection goes to the new document's tree.
        DesignViewerTreeNode folder = ((DesignDocumentViewModel)_view.DataContext!).ProjectNodes.Single(n => n.Text == "COMPONENTS");
        // The folder is expanded so its child nodes are shown in the TreeView before they are
        // selected.
        folder.IsExpanded = true;
        TreeView tree = _view.FindControl<TreeView>("ProjectTree")!;
        // Names with no matching child are ignored, and earlier selections are not cleared, so a
        // second call adds to the selection: "Pump" then "Valve" leaves two components selected.
        foreach (DesignViewerTreeNode node in folder.Children.Where(c => names.Contains(c.Text)))
            tree.SelectedItems.Add(node);
    }

    [AvaloniaFact]
    public void TheDesignIsDrawnAndZoomInEnlargesIt()
    {
        ViewCanvas canvas = _view.FindControl<ViewCanvas>("DesignCanvas")!;
        // Bounds are relative to the canvas's parent, so they are shifted by the canvas origin in
        // window coordinates to give the area inside the captured frame.
        Rect area = canvas.Bounds.Translate((Vector)canvas.TranslatePoint(default, _window)!.Value);
        // Scale 1 maps one unit to one pixel; more than 10000 non-white pixels in that area counts
        // as the design having been drawn.
        Assert.True(FrameProbe.CountNonWhite(_window.CaptureRenderedFrame()!, PixelRect.FromRect(area, 1)) > 10000);
        string before = _document.ZoomPercentText;

        // Zooming in leaves fit-page mode, which shows in the changed percentage text, the cleared
        // IsFitPage flag and the canvas's percentage zoom mode.
        _document.ZoomInCommand.Execute(null);

        Assert.NotEqual(before, _document.ZoomPercentText);
        Assert.False(_document.IsFitPage);
        Assert.Equal(ZoomMode.ZoomPercent, canvas.ZoomMode);
    }

    [AvaloniaFact]
    public void SelectingOneComponentShowsItsDetailsAndTwoShowBatchChanges()
    {
        SelectComponents("Pump");
        // With one component selected, the panel switches to tab index 1 and shows that
        // component's description and its single attribute.
        Assert.Equal(1, _document.PanelTabSelectedIndex);
        Assert.True(_document.ObjectDetailsVisible);
        Assert.Equal("Centrifugal feed pump", _document.ObjectDetailsTab.ObjectDesc);
        Assert.Equal("Manufacturer", Assert.Single(_document.AttributeItems).Name);

        SelectComponents("Valve");
        // With two selected, the panel switches to tab index 7, the batch-changes tab, and the
        // details tab is hidden.
        Assert.Equal(7, _document.PanelTabSelectedIndex);
        Assert.True(_document.BatchChangesIsVisible);
        Assert.False(_document.DetailsIsVisible);
    }

    [AvaloniaFact]
    public void ABatchChangeSavedAsARedlineFileLoadsBackIntoTheReopenedDesign()
    {
        SelectComponents("Pump", "Valve");
        _document.ObjectBatchChangesTab.SizeEnabled = true;
        _document.ObjectBatchChangesTab.WidthText = "130";
        // The width of 130 is applied to both components at once and recorded as redlines on the
        // document, which is what gets saved below.
        _document.ObjectBatchChangesTab.ApplyCommand.Execute(null);
        // The redline file reuses the design's temp name with an .xml extension, so the finally
        // block can find and delete it.
        string redlines = Path.ChangeExtension(_file, ".xml");
        try
        {
            _document.RedLines!.SaveXML(redlines, false, false);
            // Opening the same .pd again gives a new document that does not yet hold the batch
            // change, so the width can only come back from the loaded file.
            DesignDocumentViewModel reopened = _hub.OpenDesignFile(_file)!;
            _view.DataContext = reopened;
            // The selection left over from the first document is cleared so that selecting the
            // pump below starts from nothing.
            _view.FindControl<TreeView>("ProjectTree")!.SelectedItems.Clear();

            // What File > Load Redline File runs on the picked file.
            foreach (eXpressComments comments in eXpressCommentsCollection.LoadXML(redlines, Path.GetTempPath())!.ToList())
                reopened.RedLines!.Add(comments, notify: true);
            SelectComponents("Pump");

            Assert.Equal("130", reopened.ObjectDetailsTab.ObjectWidth);
            // The red brush marks that the shown width comes from a redline rather than from the
            // design itself.
            Assert.Same(Brushes.Red, reopened.ObjectDetailsTab.ObjectWidthColor);
        }
        finally
        {
            File.Delete(redlines);
        }
    }

    [AvaloniaFact]
    public void AnAttributeChangeIsStillShownWhenItsComponentIsSelectedAgain()
    {
        TreeView tree = _view.FindControl<TreeView>("ProjectTree")!;
        SelectComponents("Pump");
        _document.SelectedAttributeRow = Assert.Single(_document.AttributeItems);
        // Setting the value text on the selected row records an attribute change for the pump.
        _document.AttributeValueText = "Acme";
        tree.SelectedItems.Clear();
        SelectComponents("Valve");
        tree.SelectedItems.Clear();

        // Selecting Valve and then the pump again rebuilds the attribute rows, so the value and
        // redline flag checked below must come from the document's stored changes.
        SelectComponents("Pump");

        AttributeRowViewModel row = Assert.Single(_document.AttributeItems);
        Assert.Equal("Acme", row.Value);
        Assert.True(row.HasRedline);
    }

    [AvaloniaFact]
    public void TheRedlineListKeepsAComponentCommentBesideItsProposedChange()
    {
        Item pump = _document.Design!.Items.Single(i => i.Name == "Pump");
        // A component comment is added straight to the redlines for the pump's ID, before the
        // attribute change below adds a proposed value for the same component.
        _document.RedLines!.AddNewProposedValue(_document.HierData!, eXpressCommentEntityType.Component, null!, "Check the seal", pump.ID);
        SelectComponents("Pump");
        _document.SelectedAttributeRow = Assert.Single(_document.AttributeItems);
        _document.AttributeValueText = "Acme";
        var list = new RedlineListViewModel { ContextSelectedIndex = 0 };

        // The list is filled from the document after ContextSelectedIndex has been set to 0.
        list.SetData(_document, null);

        // The COMPONENTS group holds one node for the pump; its own redline is the comment and its
        // single child is the attribute change.
        RedlineTreeNode node = Assert.Single(list.TreeNodes.Single(n => n.Text == "COMPONENTS").Children);
        Assert.Equal("Check the seal", node.Redline!.CommentText);
        Assert.Equal("Acme", Assert.Single(node.Children).Redline!.ProposedValue.NewValue);
    }

    [AvaloniaFact]
    public void GridViewListsARowForEachSelectedComponent()
    {
        SelectComponents("Pump", "Valve");

        _document.IsGridViewActive = true;

        // Activating the grid view switches to tab index 8 and lists objects.
        Assert.Equal(8, _document.PanelTabSelectedIndex);
        Assert.Equal(GridContentsType.Objects, _document.SelectedContentsType);
        DataGrid grid = _view.FindControl<DataGrid>("GridViewDataGrid")!;
        DynamicRow[] rows = Assert.IsAssignableFrom<IEnumerable<DynamicRow>>(grid.ItemsSource).ToArray();
        // The grid has one row per selected component, in the order they were selected, read
        // through the "Object Abbreviation" column.
        Assert.Equal(new object[] { "Pump", "Valve" }, rows.Select(r => r.GetValue("Object Abbreviation")));
    }

    [AvaloniaFact]
    public void AnAssemblyOpenedFromTheDrawingOpensASecondDocument()
    {
        Item assembly = _document.Design!.Items.Single(i => i.IsAssembly && i.Name == "Control Unit");
        ViewCanvas canvas = _view.FindControl<ViewCanvas>("DesignCanvas")!;
        // The canvas raises the event on a double click over the assembly's symbol.
        var handler = (AssemblyOpenSelectionHandler)typeof(ViewCanvas)
            .GetField(nameof(ViewCanvas.AssemblyOpenSelection), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
            .GetValue(canvas)!;

        handler(canvas, new AssemblyOpenSelectionArgs(assembly));

        // The newly opened document becomes the hub's active document.
        DesignDocumentViewModel opened = _hub.ActiveDocument!;
        Assert.NotSame(_document, opened);
        Assert.Equal("Control Unit", opened.Title);
        // The second document shares the same Design object, titled after the assembly, and its
        // COMPONENTS folder lists only the sensor the assembly holds.
        Assert.Same(_document.Design, opened.Design);
        DesignViewerTreeNode components = opened.ProjectNodes.Single(n => n.Text == "COMPONENTS");
        components.IsExpanded = true;
        Assert.Equal("Level Sensor", Assert.Single(components.Children).Text);
    }
}
