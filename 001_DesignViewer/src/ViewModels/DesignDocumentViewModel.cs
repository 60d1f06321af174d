/*
 * Backs one docked document tab that shows a loaded design. It loads or shares a ProjectData,
 * builds a DesignViewLayout for one HierData level, and fills a lazily expanded tree of that
 * level's components, assemblies, I/O flags, annotations and nets, plus design states, procedures
 * and test groups when HierData.ParentID is 1000. Selection changes from the layout flow into
 * UpdatePanels, which picks the visible side-panel tabs and hands the selected thing to the
 * matching tab view model. Feedback and attribute edits are recorded as proposed values in
 * RedLines. The fit toggles follow an attached IViewZoomController, and Dispose releases handlers
 * and, when owned, the design objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Media;
using CommunityToolkit.Mvvm.Input;
using Dock.Model.Mvvm.Controls;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections;
using EVRALIX.Collections.SelectedObjects;
using EVRALIX.Controls.GridView;
using EVRALIX.Controls.GridView.ViewSettings;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Project.Viewers;
using EVRALIX.Project.Views;
using EVRALIX.Utility;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Session;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using EVRALIX.Project.Events;
using DesignViewer.Commenting;
using SkiaSharp;
using TestOutcome = EVRALIX.Project.Types.TestOutcome;

namespace DesignViewer.ViewModels;

public class DesignDocumentViewModel : Document, IDisposable
{
    /// <summary>
    /// Fixed client size passed to every DesignViewLayout this class creates, both in LoadDesign
    /// and in the assembly constructor.
    /// </summary>
    private static readonly SKSize PlaceholderClientSize = new SKSize(800f, 600f);
    
    /// <summary>
    /// DataGrid handed in by AttachGridView; column building and row filling are skipped while it
    /// is null.
    /// </summary>
    private DataGrid? _gridViewDataGrid;
    private bool _isGridViewActive;
    private bool _isFitWidth;
    private WorkbenchDiagnostic? _diagnostic;
    private WorkbenchSession? _session;
    private ViewLayout? _viewLayout;
    private IViewZoomController? _zoomController;
    /// <summary>
    /// Set while SyncFitToggles copies the controller's zoom mode into IsFitPage and IsFitWidth, so
    /// their setters change only the flags and do not write the mode back to the controller.
    /// </summary>
    private bool _binding;
    /// <summary>
    /// Values held by PanelTabSelectedIndex. EnsureSelectedTabVisible builds an array indexed by
    /// these same numbers, so adding or reordering a tab needs both places changed together.
    /// </summary>
    private const int TabDesignComment = 0, TabDetails = 1, TabAttributes = 2,
        TabStates = 3, TabFailureModes = 4, TabOutputFunctions = 5,
        TabComments = 6, TabBatchChanges = 7, TabGridControl = 8;
    /// <summary>
    /// Guards FeedbackText: while true, a change to the text only updates the property and records
    /// no redline.
    /// </summary>
    private bool _settingComments;
    private static readonly IBrush RedlineBrush = Brushes.Red;
    private static readonly IBrush OriginalBrush = Brushes.Black;
    private bool _isRedlineEditable;
    private bool _commentsIsVisible;
    private bool _attributesIsVisible;
    private bool _detailsIsVisible;
    private bool _designCommentsIsVisible;
    private int _panelTabSelectedIndex;
    private bool _objectDetailsVisible;
    private bool _portDetailsVisible;
    private bool _testDetailsVisible;
    private bool _iItemObjectIsVisible;
    private bool _batchChangesIsVisible;
    private bool _gridControlIsVisible;
    private GridContentsType _selectedContentsType = GridContentsType.None;
    private bool _hasFeedback;    
    private AttributeRowViewModel? _selectedAttributeRow;
    private bool _attributeValueHasRedline;
    private bool _attributeSourceIsDefault;
    private bool _attributeSourceIsUserEntry;
    private IAttr? _attributeObject;
    /// <summary>
    /// Guards AttributeValueText the same way, so code that fills the editor from a row is not
    /// treated as a user edit.
    /// </summary>
    private bool _settingAttributes;
    private bool _netDetailsVisible;
    private string _designPath = string.Empty;
    /// <summary>
    /// Design view starts active and fit-page starts on; these initial flags stay as they are until
    /// AttachZoomController calls SyncFitToggles, which replaces them with the controller's mode.
    /// </summary>
    private bool _isDesignViewActive = true;
    private string _zoomPercentText = "100%";
    private bool _isFitPage = true;
    private ObservableCollection<DesignViewerTreeNode> _selectedNodes = new();
    /// <summary>
    /// False for documents built from another document's design; Dispose then leaves the shared
    /// design, session, diagnostic and redlines undisposed.
    /// </summary>
    private bool _ownsDesign = true;

    public ObservableCollection<DesignViewerTreeNode> ProjectNodes { get; }

    public string DesignPath
    {
        get => _designPath;
        set => SetProperty(ref _designPath, value);
    }
    
    public bool IsDesignViewActive
    {
        get => _isDesignViewActive;
        set
        {
            // Turning design view on switches grid view off; turning it off leaves grid view as it
            // is, so both can be false. When grid view was on, its setter also runs UpdatePanels,
            // so the panels refresh twice on this path.
            if (SetProperty(ref _isDesignViewActive, value) && value)
            {
                IsGridViewActive = false;
                UpdatePanels();
            }
        }
    }

    public bool IsGridViewActive
    {
        get => _isGridViewActive;
        set
        {
            // Any change refreshes the panels; turning grid view on also turns design view off,
            // whose setter does nothing further because it only acts when set to true.
            if (SetProperty(ref _isGridViewActive, value))
            {
                if (value)
                    IsDesignViewActive = false;
                UpdatePanels();
            }
        }
    }

    public string ZoomPercentText
    {
        get => _zoomPercentText;
        set => SetProperty(ref _zoomPercentText, value);
    }

    public bool IsFitWidth
    {
        get => _isFitWidth;
        set
        {
            // Acts only on a real change made outside SyncFitToggles with a controller attached.
            // Example: turning IsFitWidth on while IsFitPage is on first sets IsFitPage false;
            // that nested setter sees _isFitWidth already true, since SetProperty stored it before
            // this block, and so leaves the mode alone; this setter then applies FitWidth.
            if (SetProperty(ref _isFitWidth, value)
                && !_binding && _zoomController is not null)
            {
                if (value)
                {
                    IsFitPage = false;
                    _zoomController.ZoomMode = EVRALIX.Project.Viewers.ZoomMode.FitWidth;
                }
                else
                {
                    // Switching fit-width off falls back to a fixed percentage only when fit-page
                    // is not on, so a remaining fit mode is kept.
                    if (!_isFitPage)
                        _zoomController.ZoomMode = EVRALIX.Project.Viewers.ZoomMode.ZoomPercent;
                }
            }
        }
    }

    public bool IsFitPage
    {
        get => _isFitPage;
        set
        {
            // Mirror of IsFitWidth: the two fit flags exclude each other, and clearing one drops
            // to ZoomPercent only if the other is also off.
            if (SetProperty(ref _isFitPage, value)
                && !_binding && _zoomController is not null)
            {
                if (value)
                {
                    IsFitWidth = false;
                    _zoomController.ZoomMode = EVRALIX.Project.Viewers.ZoomMode.FitPage;
                }
                else
                {
                    if (!_isFitWidth)
                        _zoomController.ZoomMode = EVRALIX.Project.Viewers.ZoomMode.ZoomPercent;
                }
            }
        }
    }

    public ObservableCollection<DesignViewerTreeNode> SelectedNodes => _selectedNodes;
    /// <summary>
    /// Replaces SelectedNodes with the DesignViewerTreeNode entries of the tree control's
    /// selection, ignoring items of other types, then pushes them into the layout's selection
    /// collection. The list is cleared even when no design is loaded, leaving it empty. If the
    /// layout update raises SelectedObjectsChanged, the handler wired in WireLayoutSelection
    /// refreshes the panels.
    /// </summary>
    public void SyncSelectedNodes(IList selectedItems)
    {
        _selectedNodes.Clear();
        if (Design == null) return;

        foreach (var item in selectedItems)
        {
            if (item is DesignViewerTreeNode node)
                _selectedNodes.Add(node);
        }

        if (_viewLayout is DesignViewLayout designViewLayout)
        {
            designViewLayout.SelectedObjects.UpdateSelectedObjectsForDesignViewer(_selectedNodes, Design);
        }
    }

    public event ViewModeChangedHandler? ViewModeChanged;
    /// <summary>
    /// Reads the session's mode; without a session it reports DesignView, and SetViewMode then does
    /// nothing.
    /// </summary>
    public DesignViewMode ViewMode => _session?.ViewMode ?? DesignViewMode.DesignView;

    public void SetViewMode(DesignViewMode mode)
    {
        if (_session is not null)
            _session.ViewMode = mode;
    }

    public ProjectData? Design { get; private set; }
    public HierData? HierData { get; private set; }

    public WorkbenchDiagnostic? Diagnostic => _diagnostic;
    public WorkbenchSession? Session => _session;

    public ViewLayout? ViewLayout
    {
        get => _viewLayout;
        private set => SetProperty(ref _viewLayout, value);
    }

    public System.Windows.Input.ICommand ZoomOutCommand { get; }
    public System.Windows.Input.ICommand ZoomInCommand { get; }
    public System.Windows.Input.ICommand SetZoomCommand { get; }
    public System.Windows.Input.ICommand FitWidthCommand { get; }
    public System.Windows.Input.ICommand FitPageCommand { get; }

    public DesignCommentsTabViewModel DesignCommentsTab { get; }
    public ObjectDetailsTabViewModel ObjectDetailsTab { get; }
    public NetDetailsTabViewModel NetDetailsTab { get; }
    public PortDetailsTabViewModel PortDetailsTab { get; }
    public TestDetailsTabViewModel TestDetailsTab { get; }
    public FailureModesTabViewModel FailureModesTab { get; }
    public ObjectStatesTabViewModel ObjectStatesTab { get; }
    public OutputFunctionDetailsTabViewModel OutputFunctionDetailsTab { get; }
    public ObjectBatchChangesTabViewModel ObjectBatchChangesTab { get; }

    /// <summary>
    /// Base constructor shared by both public constructors through this(): it creates the
    /// collections, commands and the nine tab view models but loads no design, so nothing is shown
    /// until one of the other constructors supplies a design.
    /// </summary>
    public DesignDocumentViewModel()
    {
        // Assigned here rather than at its declaration; it supplies the per-type grid settings
        // that the grid code looks up by GridContentsType.
        _viewSettings = new ViewSettingsCollection();
        ProjectNodes = new ObservableCollection<DesignViewerTreeNode>();

        CanClose = true;
        CanFloat = true;
        // The zoom commands return at once until a zoom controller is attached.
        ZoomOutCommand = new RelayCommand(OnZoomOut);
        ZoomInCommand = new RelayCommand(OnZoomIn);
        SetZoomCommand = new RelayCommand<string>(OnSetZoom);
        FitWidthCommand = new RelayCommand(OnFitWidth);
        FitPageCommand = new RelayCommand(OnFitPage);
        ClearFeedbackCommand = new RelayCommand(OnClearFeedback);

        RevertAttributeValueCommand = new RelayCommand(OnRevertAttributeValue);
        RevertAttributeToDefaultCommand = new RelayCommand(OnRevertAttributeToDefault);
        RevertAttributeInGridCommand = new RelayCommand<AttributeRowViewModel>(OnRevertAttributeInGrid);

        DesignCommentsTab = new DesignCommentsTabViewModel();
        ObjectDetailsTab = new ObjectDetailsTabViewModel();
        NetDetailsTab = new NetDetailsTabViewModel();
        PortDetailsTab = new PortDetailsTabViewModel();
        TestDetailsTab = new TestDetailsTabViewModel();
        FailureModesTab = new FailureModesTabViewModel();
        ObjectStatesTab = new ObjectStatesTabViewModel();
        OutputFunctionDetailsTab = new OutputFunctionDetailsTabViewModel();
        ObjectBatchChangesTab = new ObjectBatchChangesTabViewModel();
    }

    /// <summary>
    /// Opens a design file as a document that owns its ProjectData. The steps run in dependency
    /// order: LoadDesign creates Design, the session and the layout; HierData is read back by ID
    /// 1000; InitRedLines needs Design; the comment and attribute loaders need HierData and
    /// RedLines; UpdatePanels runs last. If ProjectData.Load returns null or throws, Design,
    /// HierData and RedLines stay null and the later steps run with null inputs.
    /// </summary>
    public DesignDocumentViewModel(string path, string title, bool canClose) : this()
    {
        DesignPath = path;
        Title = title;
        Id = path;
        CanClose = canClose;
        LoadDesign(path);
        // LoadDesign already created this HierData with AddOrReturnExisting; this lookup reads it
        // back, and yields null when no design was loaded.
        HierData = Design?.FindHierDataByID(1000);
        InitRedLines();
        LoadDesignComments();
        LoadDesignAttributes();
        UpdatePanels();
    }

    /// <summary>
    /// Opens one assembly of an already loaded document in its own tab. Design, path, diagnostic,
    /// session and redlines are taken from source and not owned, so disposing this document leaves
    /// them to source. The source must have loaded: Design, the diagnostic and the session are used
    /// with the null-forgiving operator.
    /// </summary>
    public DesignDocumentViewModel(DesignDocumentViewModel source, IItemObject assembly) : this()
    {
        Design = source.Design;
        DesignPath = source.DesignPath;
        _diagnostic = source.Diagnostic;
        _session = source.Session;
        RedLines = source.RedLines;
        IsRedlineEditable = source.IsRedlineEditable;
        _ownsDesign = false;
        CanClose = true;

        int itemId = assembly.ID;
        Title = assembly.Name;
        // The Id joins path and item ID, for example "design.dsn#42" for item 42, so several
        // assemblies of one design get distinct IDs.
        Id = $"{DesignPath}#{itemId}";

        if (_session is not null)
            _session.ViewModeChanged += OnSessionViewModeChanged;

        // Creates or reuses the HierData keyed by the assembly's item ID, so opening the same
        // assembly twice shares one HierData.
        HierData = Design!.HierDataCollection.AddOrReturnExisting(itemId, Design);

        var viewDetails = new ViewDetails(HierData);
        // The layout is assigned to the field, not the property, so the ViewLayout change
        // notification is raised by hand after wiring.
        _viewLayout = new DesignViewLayout(
            Design,
            _diagnostic!,
            _session!,
            viewDetails,
            PlaceholderClientSize);

        if (_viewLayout is not null)
        {
            _viewLayout.ZoomChanged += OnLayoutZoomChanged;
            // Shows the layout's initial zoom as text before any zoom controller is attached.
            SetZoomValue();
            WireLayoutSelection();
        }

        OnPropertyChanged(nameof(ViewLayout));
        FillTreeView();
        LoadDesignComments();
        LoadDesignAttributes();
        UpdatePanels();
    }
    /// <summary>
    /// Raised by the layout's selection collection, subscribed in WireLayoutSelection; any
    /// selection change rebuilds the side panels.
    /// </summary>
    private void OnSelectedObjectsChanged(object? sender, EventArgs e)
    {
        UpdatePanels();
    }

    /// <summary>
    /// Decides which side-panel tabs are visible from the current mode and selection, and loads the
    /// selected thing into its tab. Grid view takes precedence over everything; otherwise the
    /// branches are tried in order: several selected entries, one design object, one test, one
    /// port, one net, then nothing, which shows design-level comments and attributes. Only the
    /// non-grid path calls EnsureSelectedTabVisible; the grid path forces the grid tab.
    /// </summary>
    private void UpdatePanels()
    {
        SelectedObjectCollection2? soc = SelectedObjects;
        if (IsGridViewActive)
        {
            DesignCommentsIsVisible = false;
            DetailsIsVisible = false;
            AttributesIsVisible = false;
            CommentsIsVisible = false;
            IItemObjectIsVisible = false;
            GridControlIsVisible = true;

            PopulateGridContentsTypes();
            RefreshGridData();
            PanelTabSelectedIndex = TabGridControl;
        }
        else
        {
            GridControlIsVisible = false;
            BatchChangesIsVisible = false;

            // When soc.Count exceeds one, only the non-null DesignObject entries of soc.Objects
            // are collected. Batch changes are offered only when at least two of them remain;
            // otherwise the flags for details, attributes and comments are set without loading any
            // object into those tabs.
            if (soc is not null && soc.Count > 1)
            {
                List<DesignObject> objs = new ();
                foreach (DesignObject o in soc.Objects)
                {
                    if (o is not null)
                        objs.Add(o);
                }

                DesignCommentsIsVisible = true;
                // Example: with three entries of which two are design objects, objs holds two and
                // the batch tab opens with both; with only one design object among them, the else
                // branch runs.
                if (objs.Count > 1)
                {
                    DesignCommentsIsVisible = false;
                    DetailsIsVisible = false;
                    AttributesIsVisible = false;
                    CommentsIsVisible = false;
                    BatchChangesIsVisible = true;
                    // The context is set before the objects so the batch tab works against the
                    // current HierData and redlines when it receives them.
                    ObjectBatchChangesTab.SetContext(HierData, RedLines);
                    ObjectBatchChangesTab.SetSelectedObjects(objs);
                    PanelTabSelectedIndex = TabBatchChanges;
                }
                else
                {
                    DetailsIsVisible = true;
                    AttributesIsVisible = true;
                    CommentsIsVisible = true;
                }
            }
            else if (soc is not null && soc.Objects.Count == 1)
            {
                DesignCommentsIsVisible = false;
                DetailsIsVisible = true;
                ObjectDetailsVisible = true;
                NetDetailsVisible = false;
                PortDetailsVisible = false;
                TestDetailsVisible = false;
                CommentsIsVisible = true;
                // Attributes and the states and failure-mode tabs are shown only when the object
                // is an IItemObject; SetDetailsObject still passes the object to the details tab
                // either way.
                IItemObject? firstItem = soc.Objects[0] as IItemObject;
                AttributesIsVisible = IItemObjectIsVisible = firstItem is IItemObject;
                
                SetDetailsObject(soc.Objects[0]);
                LoadSelectedAttributes();
            }
            else if (soc is not null && soc.Tests.Count == 1)
            {
                // Reached only when no single design object is selected; a test gets details, its
                // own attributes and comments, but no states or failure modes.
                Test test = soc.Tests[0];
                DesignCommentsIsVisible = false;
                DetailsIsVisible = true;
                ObjectDetailsVisible = false;
                NetDetailsVisible = false;
                PortDetailsVisible = false;
                TestDetailsVisible = true;
                AttributesIsVisible = true;
                CommentsIsVisible = true;
                IItemObjectIsVisible = false;
                SetAttributeObject(test);
                SetTestDetails(test);
            }
            else if (soc is not null && soc.Ports.Count == 1)
            {
                // A port shows only its details; attributes and comments are hidden for ports.
                Port port = soc.Ports[0];
                DesignCommentsIsVisible = false;
                DetailsIsVisible = true;
                ObjectDetailsVisible = false;
                NetDetailsVisible = false;
                PortDetailsVisible = true;
                TestDetailsVisible = false;
                AttributesIsVisible = false;
                CommentsIsVisible = false;
                IItemObjectIsVisible = false;
                SetPortDetails(port);
            }
            else if (soc is not null && soc.Nets.Count == 1)
            {
                // A net shows details and comments but no attributes.
                Net net = soc.Nets[0];
                DesignCommentsIsVisible = false;
                DetailsIsVisible = true;
                ObjectDetailsVisible = false;
                NetDetailsVisible = true;
                PortDetailsVisible = false;
                TestDetailsVisible = false;
                AttributesIsVisible = false;
                CommentsIsVisible = true;
                IItemObjectIsVisible = false;
                
                SetNetDetails(net);
            }
            else
            {
                // No usable selection: fall back to design-level comments and attributes,
                // reloading both from HierData and RedLines each time this branch runs.
                DesignCommentsIsVisible = true;
                AttributesIsVisible = true;
                CommentsIsVisible = true;
                DetailsIsVisible = false;
                ObjectDetailsVisible = false;
                IItemObjectIsVisible = false;
            
                LoadDesignComments();
                LoadDesignAttributes();
            }
            // Runs after every flag is final, so the choice of fallback tab sees the new
            // visibility.
            EnsureSelectedTabVisible();
        }
    }
    
    /// <summary>
    /// Example: with tab 7 (batch changes) selected and a single net then selected, index 7 is no
    /// longer visible while details is, so tab 1 is chosen; with nothing selected, details is
    /// hidden and design comments shown, so tab 0 is chosen. The states and failure-mode tabs share
    /// one flag, and the output-function tab follows PortDetailsVisible.
    /// </summary>
    private void EnsureSelectedTabVisible()
    {
        // Map tab indices to their visibility flags and verify that the
        // currently-selected tab is still visible.  If not, fall back to
        // the Design Comment tab (if visible) or the Details tab.
        bool[] tabVisible =
        {
            DesignCommentsIsVisible,   // TabDesignComment
            DetailsIsVisible,          // TabDetails
            AttributesIsVisible,       // TabAttributes
            IItemObjectIsVisible,      // TabStates  (gated by IItemObjectIsVisible)
            IItemObjectIsVisible,      // TabFailureModes
            PortDetailsVisible,        // TabOutputFunctions
            CommentsIsVisible,         // TabComments
            BatchChangesIsVisible,     // TabBatchChanges
            GridControlIsVisible       // TabGridControl
        };

        int idx = PanelTabSelectedIndex;
        // An out-of-range index, such as -1, also leads to the fallback.
        if (idx >= 0 && idx < tabVisible.Length && tabVisible[idx])
            return; // Current tab is still valid

        bool designCommentOnly = DesignCommentsIsVisible && !DetailsIsVisible;
        PanelTabSelectedIndex = designCommentOnly ? TabDesignComment : TabDetails;
    }
    
    /// <summary>
    /// Loads the file and builds the objects the document owns: a diagnostic and a session bound to
    /// the design, the HierData with ID 1000 and its DesignViewLayout, then fills the tree. Any
    /// exception is reported to ErrorLog rather than thrown, so a failed load keeps whatever was
    /// assigned before the failure; a null result from ProjectData.Load stops before anything else
    /// is created.
    /// </summary>
    private void LoadDesign(string filename)
    {
        try
        {
            Design = ProjectData.Load(filename);
            if (Design is null) return;
            
            _diagnostic = new WorkbenchDiagnostic();
            _diagnostic.Design = Design;
            // The session is created with isSessionForWorkbench false, and its ViewModeChanged
            // event is forwarded through OnSessionViewModeChanged; Dispose removes that handler.
            _session = new WorkbenchSession(isSessionForWorkbench: false);
            _session.Design = Design;
            _session.ViewModeChanged += OnSessionViewModeChanged;
            
            HierData = Design.HierDataCollection.AddOrReturnExisting(1000, Design);

            var viewDetails = new ViewDetails(HierData);
            _viewLayout = new DesignViewLayout(
                Design,
                _diagnostic,
                _session,
                viewDetails,
                PlaceholderClientSize);

            // Layout zoom changes update ZoomPercentText; SetZoomValue fills it once now, and
            // WireLayoutSelection connects selection changes to the panels.
            if (_viewLayout is not null)
            {
                _viewLayout.ZoomChanged += OnLayoutZoomChanged;
                SetZoomValue();
                WireLayoutSelection();
            }
            OnPropertyChanged(nameof(ViewLayout));
            FillTreeView();
        }
        catch (Exception ex)
        {
            ErrorLog.Report(ex, "Loading design");
        }
    }
    
    /// <summary>
    /// Makes the layout's own HierData the current level of its selection collection, registers it
    /// there when present, and subscribes UpdatePanels to selection changes. Only a
    /// DesignViewLayout is wired; any other layout gets no selection handling.
    /// </summary>
    private void WireLayoutSelection()
    {
        if (_viewLayout is DesignViewLayout designLayout)
        {
            designLayout.SelectedObjects.CurrentHierDataObject = designLayout.HierData;

            if (designLayout.HierData is not null)
                designLayout.SelectedObjects.AddHierData(designLayout.HierData);
            
            designLayout.SelectedObjects.SelectedObjectsChanged += OnSelectedObjectsChanged;
        }
    }

    /// <summary>
    /// Connects the canvas's zoom controller. Attaching the same instance again does nothing; a
    /// different one replaces the previous one, whose ZoomModeChanged handler is removed first so
    /// only one controller drives the toggles. The fit toggles are then copied from the new
    /// controller's mode. Until a controller is attached, zoom commands and fit toggles do not
    /// change the view.
    /// </summary>
    public void AttachZoomController(IViewZoomController controller)
    {
        if (ReferenceEquals(_zoomController, controller)) return;

        if (_zoomController is not null)
            _zoomController.ZoomModeChanged -= OnCanvasZoomModeChanged;

        _zoomController = controller;
        _zoomController.ZoomModeChanged += OnCanvasZoomModeChanged;
        SyncFitToggles();
    }

    /// <summary>
    /// The canvas changed its zoom mode itself, so both the fit toggles and the percentage text are
    /// brought in line with it.
    /// </summary>
    private void OnCanvasZoomModeChanged(object? sender, EventArgs e)
    {
        SyncFitToggles();
        SetZoomValue();
    }

    /// <summary>
    /// With _binding set, the two assignments update only the flags and leave the controller's mode
    /// untouched. Example: mode FitPage gives IsFitPage true and IsFitWidth false; ZoomPercent
    /// gives both false.
    /// </summary>
    private void SyncFitToggles()
    {
        if (_zoomController is null) return;

        _binding = true;
        IsFitPage = _zoomController.ZoomMode == EVRALIX.Project.Viewers.ZoomMode.FitPage;
        IsFitWidth = _zoomController.ZoomMode == EVRALIX.Project.Viewers.ZoomMode.FitWidth;
        _binding = false;
    }

    private void OnLayoutZoomChanged(object? sender, EventArgs e)
    {
        SetZoomValue();
    }

    /// <summary>
    /// Re-raises the session's mode change so bindings reread ViewMode and listeners on this
    /// document are told.
    /// </summary>
    private void OnSessionViewModeChanged(object? sender, ViewModeChangedArgs e)
    {
        OnPropertyChanged(nameof(ViewMode));
        ViewModeChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Formats the layout's zoom factor as a whole percentage: 0.8 gives "80%", 1.234 gives "123%",
    /// 1.5 gives "150%".
    /// </summary>
    private void SetZoomValue()
    {
        if (_viewLayout is null) return;
        _binding = true;
        ZoomPercentText = $"{_viewLayout.Zoom * 100d:0}%";
        _binding = false;
    }

    /// <summary>
    /// Steps down by a factor of 0.8 after leaving both fit modes. Since 1.25 is its inverse, one
    /// zoom-out then one zoom-in returns to the start: 1.0 becomes 0.8, then 1.0 again.
    /// </summary>
    private void OnZoomOut()
    {
        if (_zoomController is null) return;
        IsFitPage = false;
        IsFitWidth = false;
        _zoomController.ZoomToPercent(_zoomController.Zoom * 0.8);
    }

    /// <summary>
    /// Steps up by 1.25 after leaving both fit modes; from 0.8, two steps give 1.0 and then 1.25.
    /// </summary>
    private void OnZoomIn()
    {
        if (_zoomController is null) return;
        IsFitPage = false;
        IsFitWidth = false;
        _zoomController.ZoomToPercent(_zoomController.Zoom * 1.25);
    }

    /// <summary>
    /// Takes a percentage string such as "150" and zooms to the factor 1.5. Null, an unparsable
    /// string or no controller leaves everything unchanged; parsing uses the current culture
    /// because no format provider is given.
    /// </summary>
    private void OnSetZoom(string? percent)
    {
        if (percent is null || _zoomController is null) return;
        if (double.TryParse(percent, out double p))
        {
            IsFitPage = false;
            IsFitWidth = false;
            _zoomController.ZoomToPercent(p / 100.0);
        }
    }

    /// <summary>
    /// The explicit mode assignment covers the case where IsFitWidth was already true, so its
    /// setter skipped the controller.
    /// </summary>
    private void OnFitWidth()
    {
        if (_zoomController is null) return;
        IsFitPage = false;
        IsFitWidth = true;
        _zoomController.ZoomMode = EVRALIX.Project.Viewers.ZoomMode.FitWidth;
    }

    /// <summary>
    /// Same as OnFitWidth for fit-page: the flags are set first, then the mode is applied even if
    /// IsFitPage was already true.
    /// </summary>
    private void OnFitPage()
    {
        if (_zoomController is null) return;
        IsFitPage = true;
        IsFitWidth = false;
        _zoomController.ZoomMode = EVRALIX.Project.Viewers.ZoomMode.FitPage;
    }

    #region tab properties
    /// <summary>
    /// Redline store for the design: created by InitRedLines for an owned design or taken from the
    /// source document, and written to by feedback and attribute edits.
    /// </summary>
    public eXpressCommentsCollection? RedLines { get; private set; }
    /// <summary>
    /// Null whenever the layout is missing or is not a DesignViewLayout; UpdatePanels and the grid
    /// code treat that as no selection.
    /// </summary>
    public SelectedObjectCollection2? SelectedObjects => (_viewLayout as DesignViewLayout)?.SelectedObjects;
    public bool IsRedlineEditable
    {
        get => _isRedlineEditable;
        set
        {
            // The read-only state of the comment, details, failure-mode and state tabs follows
            // this flag, and only on a real change.
            if (SetProperty(ref _isRedlineEditable, value))
            {
                // Propagate to all tabs
                DesignCommentsTab.IsCommentReadOnly = !value;
                ObjectDetailsTab.IsReadOnly = !value;
                NetDetailsTab.IsReadOnly = !value;
                PortDetailsTab.IsReadOnly = !value;
                TestDetailsTab.IsReadOnly = !value;
                FailureModesTab.IsReadOnly = !value;
                ObjectStatesTab.IsReadOnly = !value;
            }
        }
    }
    /// <summary>
    /// Derived from IsRedlineEditable and passed to each tab's SetContext, so a tab gets the
    /// read-only state that holds when it is loaded.
    /// </summary>
    public bool IsCommentReadOnly => !_isRedlineEditable;
    public bool CommentsIsVisible
    {
        get => _commentsIsVisible;
        set => SetProperty(ref _commentsIsVisible, value);
    }
    public bool AttributesIsVisible
    {
        get => _attributesIsVisible;
        set => SetProperty(ref _attributesIsVisible, value);
    }
    public bool DetailsIsVisible
    {
        get => _detailsIsVisible;
        set => SetProperty(ref _detailsIsVisible, value);
    }
    public bool DesignCommentsIsVisible
    {
        get => _designCommentsIsVisible;
        set => SetProperty(ref _designCommentsIsVisible, value);
    }
    public int PanelTabSelectedIndex
    {
        get => _panelTabSelectedIndex;
        set => SetProperty(ref _panelTabSelectedIndex, value);
    }
    /// <summary>
    /// The four detail flags copy their value into the matching tab's IsVisible, but only on a real
    /// change.
    /// </summary>
    public bool ObjectDetailsVisible
    {
        get => _objectDetailsVisible;
        set
        {
            if (SetProperty(ref _objectDetailsVisible, value))
                ObjectDetailsTab.IsVisible = value;
        }
    }
    public bool PortDetailsVisible
    {
        get => _portDetailsVisible;
        set
        {
            if (SetProperty(ref _portDetailsVisible, value))
                PortDetailsTab.IsVisible = value;
        }
    }
    public bool TestDetailsVisible
    {
        get => _testDetailsVisible;
        set
        {
            if (SetProperty(ref _testDetailsVisible, value))
                TestDetailsTab.IsVisible = value;
        }
    }
    /// <summary>
    /// Shared flag for the states and failure-mode tabs; UpdatePanels sets it true only for a
    /// single IItemObject selection.
    /// </summary>
    public bool IItemObjectIsVisible
    {
        get => _iItemObjectIsVisible;
        set => SetProperty(ref _iItemObjectIsVisible, value);
    }
    
    public bool BatchChangesIsVisible
    {
        get => _batchChangesIsVisible;
        set => SetProperty(ref _batchChangesIsVisible, value);
    }
    public bool GridControlIsVisible
    {
        get => _gridControlIsVisible;
        set => SetProperty(ref _gridControlIsVisible, value);
    }
    #endregion
    #region tab 2 properties - gridview tab
    // Available content types for the current selection — populated from selected objects.
    public ObservableCollection<GridContentsType> AvailableContentsTypes { get; } = [];

    // The ComboBox binds to SelectedItem (the enum value)
    public object? SelectedContentsType
    {
        get => _selectedContentsType;
        set
        {
            // The ComboBox may hand back null or another object; anything that is not a
            // GridContentsType is ignored and keeps the current type. A real change rebuilds the
            // grid's option tree and columns.
            if (value is GridContentsType contentsType)
            {
                if (SetProperty(ref _selectedContentsType, contentsType))
                    OnContentsTypeChanged();
            }
        }
    }
    private string _gridFilterText = string.Empty;
    private readonly ViewSettingsCollection _viewSettings;

    public string GridFilterText
    {
        get => _gridFilterText;
        set
        {
            // Each change of the filter refills the grid at once with the new text.
            if (SetProperty(ref _gridFilterText, value))
                RefreshGridData();
        }
    }
    public ObservableCollection<GridViewTreeNode> ContentOptionsNodes { get; } = new();
    
    /// <summary>
    /// Called from View code-behind after the DataGrid is loaded and column
    /// templates are applied.  Stores the reference so type-change handlers
    /// can rebuild columns without needing visual-tree access.
    /// </summary>
    public void AttachGridView(DataGrid dataGrid)
    {
        _gridViewDataGrid = dataGrid;
    }

    /// <summary>
    /// Rebuilds the grid for the newly chosen contents type: the option tree is refilled from the
    /// settings for that type, the columns are cleared and recreated, then the rows are filled. It
    /// needs settings for the type and an attached DataGrid; without either nothing changes, so a
    /// type chosen before AttachGridView builds no columns.
    /// </summary>
    private void OnContentsTypeChanged()
    {
        if (_selectedContentsType == GridContentsType.None)
            return;

        AbstractViewSettings? settings = _viewSettings.Find(_selectedContentsType);
        if (settings is null || _gridViewDataGrid is null)
            return;

        ContentOptionsNodes.Clear();
        List<GridViewTreeNode> nodes = new();
        // With no selection an empty SelectedObjectGridContextTypeCollection is passed, so
        // FillViewControlTree never receives null.
        settings.FillViewControlTree(nodes, Diagnostic,
            SelectedObjects?.GridContextTypes ?? new SelectedObjectGridContextTypeCollection());
        foreach (var n in nodes)
            ContentOptionsNodes.Add(n);

        _gridViewDataGrid.Columns.Clear();
        settings.InitializeGrid(_gridViewDataGrid);
        RefreshGridData();
    }

    /// <summary>
    /// Fills rows only while grid view is active and a grid is attached, since it is also reached
    /// from the filter setter, type changes and tree checks. Errors from FillGrid are reported to
    /// ErrorLog and not rethrown.
    /// </summary>
    private void RefreshGridData()
    {
        if (_gridViewDataGrid is null || !IsGridViewActive)
            return;

        AbstractViewSettings? settings = _viewSettings.Find(_selectedContentsType);
        if (settings is null || SelectedObjects is null) return;
        try
        {
            settings.FillGrid(_gridViewDataGrid, SelectedObjects, Diagnostic, GridFilterText);
        }
        catch (Exception ex)
        {
            ErrorLog.Report(ex, null);
        }
    }

    /// <summary>
    /// Called from the View code-behind when a tree node checkbox changes.
    /// </summary>
    public void OnGridTreeNodeChecked(GridViewTreeNode node)
    {
        // Uses the settings for the current contents type; with none, or with no grid attached,
        // the check is ignored.
        AbstractViewSettings? settings = _viewSettings.Find(_selectedContentsType);
        if (settings is null || _gridViewDataGrid is null)
            return;

        // Checking a node that has children expands it; unchecking leaves its expansion as it is.
        if (node.IsChecked && node.Children.Count > 0)
            node.IsExpanded = true;

        settings.TreeControlAfterCheck(node, Diagnostic);

        // Rebuild columns to reflect the updated VisibleAttributeTypes
        settings.BuildGridColumns(_gridViewDataGrid);
        RefreshGridData();
    }

    /// <summary>
    /// Refills the contents-type choices from the selection's grid context types. The first type is
    /// selected automatically only when none has been chosen yet; a type chosen earlier stays
    /// selected even if it is absent from the new list. Selecting it here runs
    /// OnContentsTypeChanged, which builds columns and rows.
    /// </summary>
    private void PopulateGridContentsTypes()
    {
        AvailableContentsTypes.Clear();

        if (SelectedObjects?.GridContextTypes is null) return;

        foreach (GridContentsType t in SelectedObjects.GridContextTypes)
            AvailableContentsTypes.Add(t);
        
        if (AvailableContentsTypes.Count > 0
            && _selectedContentsType == GridContentsType.None)
        {
            SelectedContentsType = AvailableContentsTypes[0];
        }     
    }
    #endregion
    #region tab 4 properties - comments
    /// <summary>
    /// Creates the redline collection for an owned design, using the publisher and version details
    /// from RedlineOptions; without a design RedLines stays null and no edits are recorded.
    /// </summary>
    private void InitRedLines()
    {
        if (Design is not null)
        {
            RedLines = new eXpressCommentsCollection(
                Design,
                name: RedlineOptions.PublisherName,
                description: RedlineOptions.PublisherDescription,
                address: RedlineOptions.PublisherLocation,
                supportContact: RedlineOptions.PublisherContact,
                revision: RedlineOptions.VersionRevision,
                purpose: RedlineOptions.VersionPurpose,
                history: RedlineOptions.VersionHistory);
        }
    }
    /// <summary>
    /// The tab is given its context and loads first because LoadFeedbackComment then reads
    /// DesignCommentsTab.DesignComments and EntityComments from what it loaded.
    /// </summary>
    private void LoadDesignComments()
    {
        DesignCommentsTab.SetContext(HierData, RedLines, IsCommentReadOnly);
        DesignCommentsTab.LoadDesignComments();
        LoadFeedbackComment();
    }

    public System.Windows.Input.ICommand ClearFeedbackCommand { get; }
    
    private string _feedbackText = string.Empty;
    public string FeedbackText
    {
        get => _feedbackText;
        set
        {
            // User typing records a redline; assignments made while _settingComments is set are
            // display only.
            if (SetProperty(ref _feedbackText, value) && !_settingComments)
                OnFeedbackTextChanged(value);
        }
    }
    public bool HasFeedback
    {
        get => _hasFeedback;
        set => SetProperty(ref _hasFeedback, value);
    }
    
    /// <summary>
    /// Shows the feedback stored for the design comments, which is the entity comment found by
    /// FindByFieldName with string.Empty. Example: a stored comment "Check wiring" sets
    /// FeedbackText to it and HasFeedback true; whitespace-only text counts as no feedback. Without
    /// design comments or redlines the comments panel is hidden. The guard keeps these assignments
    /// from recording anything.
    /// </summary>
    private void LoadFeedbackComment()
    {
        _settingComments = true;
        if (DesignCommentsTab.DesignComments is not null && RedLines is not null)
        {
            eXpressComment? eoc = DesignCommentsTab.EntityComments?.FindByFieldName(string.Empty);
            FeedbackText = eoc?.CommentText ?? string.Empty;
            HasFeedback = !string.IsNullOrWhiteSpace(FeedbackText);
            CommentsIsVisible = true;
        }
        else
        {
            CommentsIsVisible = false;
            FeedbackText = string.Empty;
            HasFeedback = false;
        }
        
        _settingComments = false;
    }
    
    /// <summary>
    /// Records the feedback as a proposed value on the design-comments entity, keyed by its ID with
    /// secondary ID 0. Empty or whitespace-only text is recorded with an empty current value and
    /// clears HasFeedback; other text is recorded as the current value, and the returned comment is
    /// typed as a plain Comment and labelled with the design-comments title, for example "Comment
    /// for Design Comments: 'Intro'".
    /// </summary>
    private void OnFeedbackTextChanged(string? text)
    {
        DesignComments? designComments = DesignCommentsTab.DesignComments;
        if (RedLines is null || HierData is null || designComments is null)
            return;

        int dcId = designComments.ID;
        
        if (string.IsNullOrWhiteSpace(text))
        {
            // Remove existing feedback
            RedLines.AddNewProposedValue(
                HierData,
                eXpressCommentEntityType.Design,
                proposedValue: null!,
                currentValue: string.Empty,
                entityID: dcId,
                secondaryID: 0,
                secondaryType: eXpressCommentEntityType.Component);
            HasFeedback = false;
        }
        else
        {
            eXpressComment? ec = RedLines.AddNewProposedValue(
                HierData,
                eXpressCommentEntityType.Design,
                proposedValue: null!,
                currentValue: text,
                entityID: dcId,
                secondaryID: 0,
                secondaryType: eXpressCommentEntityType.Component);
            if (ec is not null)
            {
                ec.Type = CommentType.Comment;
                ec.Label = "Comment for Design Comments: '" + designComments.Title + "'";
            }

            HasFeedback = true;
        }
    }
    /// <summary>
    /// Clears the text under the guard, then records one empty value directly. Without the guard
    /// the FeedbackText setter would also record an empty value, giving two records.
    /// </summary>
    private void OnClearFeedback()
    {
        _settingComments = true;
        FeedbackText = string.Empty;
        HasFeedback = false;
        _settingComments = false;

        DesignComments? dc = DesignCommentsTab.DesignComments;
        if (RedLines is not null && HierData is not null && dc is not null)
        {
            RedLines.AddNewProposedValue(
                HierData,
                eXpressCommentEntityType.Design,
                proposedValue: null!,
                currentValue: string.Empty,
                entityID: dc.ID,
                secondaryID: 0,
                secondaryType: eXpressCommentEntityType.Component);
        }
    }
    #endregion
    #region tab 5 properties - attributes
    /// <summary>
    /// Rows for the current attribute source, rebuilt by LoadAttributes in template-name order.
    /// </summary>
    public ObservableCollection<AttributeRowViewModel> AttributeItems { get; } = new();

    public AttributeRowViewModel? SelectedAttributeRow
    {
        get => _selectedAttributeRow;
        set
        {
            // Each change of the selected row copies that row into the editor fields.
            if (SetProperty(ref _selectedAttributeRow, value))
                OnAttributeSelectionChanged();
        }
    }

    private string _attributeValueText = string.Empty;
    public string AttributeValueText
    {
        get => _attributeValueText;
        set
        {
            // Only a user edit reaches OnAttributeValueEdited; LoadAttributes, selection changes
            // and the revert commands set the text while _settingAttributes is true.
            if (SetProperty(ref _attributeValueText, value) && !_settingAttributes)
                OnAttributeValueEdited(value);
        }
    }

    private IBrush _attributeValueForeground = OriginalBrush;
    public IBrush AttributeValueForeground
    {
        get => _attributeValueForeground;
        set => SetProperty(ref _attributeValueForeground, value);
    }

    public bool AttributeValueHasRedline
    {
        get => _attributeValueHasRedline;
        set => SetProperty(ref _attributeValueHasRedline, value);
    }
    
    private string _attributeDescriptionText = string.Empty;
    public string AttributeDescriptionText
    {
        get => _attributeDescriptionText;
        set => SetProperty(ref _attributeDescriptionText, value);
    }

    public bool AttributeSourceIsDefault
    {
        get => _attributeSourceIsDefault;
        set => SetProperty(ref _attributeSourceIsDefault, value);
    }

    public bool AttributeSourceIsUserEntry
    {
        get => _attributeSourceIsUserEntry;
        set => SetProperty(ref _attributeSourceIsUserEntry, value);
    }

    // Commands wired to XAML buttons
    public System.Windows.Input.ICommand RevertAttributeValueCommand { get; }
    public System.Windows.Input.ICommand RevertAttributeToDefaultCommand { get; }
    public System.Windows.Input.ICommand RevertAttributeInGridCommand { get; }

    /// <summary>Set the attribute source object and populate the grid.</summary>
    public void SetAttributeObject(IAttr? attrObj)
    {
        // A null source is allowed and yields an empty grid; it also makes GetAttributeEntityInfo
        // return null, which stops redline recording.
        _attributeObject = attrObj;
        LoadAttributes();
    }

    /// <summary>
    /// Finds the first DesignAttributes whose Parent_Item_ID equals the current HierData's ParentID
    /// and shows its attributes; if none matches, null is passed and the grid empties.
    /// </summary>
    private void LoadDesignAttributes()
    {
        if (HierData is null || Design is null) return;
        DesignAttributes? da = null;
        foreach (DesignAttributes a in Design.DesignAttributes)
            if (a.Parent_Item_ID == HierData.ParentID) { da = a; break; }
        SetAttributeObject(da);
    }

    /// <summary>
    /// Chooses the attribute source from the selection with the same priority as UpdatePanels: a
    /// single object (its attributes only if it implements IAttr, else none), then a single test,
    /// else the design-level attributes.
    /// </summary>
    private void LoadSelectedAttributes()
    {
        SelectedObjectCollection2? soc = SelectedObjects;
        if (soc is null || Design is null) return;

        if (soc.Objects.Count == 1)
        {
            if (soc.Objects[0] is IAttr attrSource)
                SetAttributeObject(attrSource);
            else
                SetAttributeObject(null);
        }
        else if (soc.Tests.Count == 1)
        {
            SetAttributeObject(soc.Tests[0]);
        }
        else
        {
            LoadDesignAttributes();
        }
    }

    /// <summary>
    /// Rebuilds the rows with _settingAttributes held, so clearing the selection and resetting the
    /// editor record nothing. Attributes are sorted by template name with PartialCompare, a missing
    /// template counting as an empty name. For each row, a stored proposed value under that field
    /// name on the current entity replaces the shown value and marks the row red, so reopening an
    /// object shows its pending edits.
    /// </summary>
    private void LoadAttributes()
    {
        _settingAttributes = true;
        AttributeItems.Clear();
        SelectedAttributeRow = null;

        if (_attributeObject is not null)
        {
            var sorted = new List<Attr>(_attributeObject.Attributes);
            sorted.Sort((a, b) =>
                StringUtil.PartialCompare(
                    a.Template?.Name ?? string.Empty,
                    b.Template?.Name ?? string.Empty));

            foreach (Attr attr in sorted)
            {
                var row = new AttributeRowViewModel(attr);

                // Restore existing attribute redline into the row
                AttributeEntityInfo? info = GetAttributeEntityInfo();
                // The lookup needs an entity type for the source, redlines and HierData; without
                // any of them no row is restored from redlines.
                eXpressEntityComments? entityComments = info is not null && RedLines is not null && HierData is not null
                    ? RedLines.FindByModelIDandEntityID(HierData.Model_Ext_ID, info.Value.EntityID)
                    : null;
                if (entityComments is not null)
                {
                    eXpressComment? ec = entityComments.FindByFieldName(
                            attr.Template?.Name ?? string.Empty);
                    if (ec?.ProposedValue is not null)
                    {
                        row.Value = ec.ProposedValue.NewValue;
                        row.SetRedlineState(true);
                    }
                }

                AttributeItems.Add(row);
            }
        }

        AttributeValueText = string.Empty;
        AttributeDescriptionText = string.Empty;
        AttributeValueForeground = OriginalBrush;
        AttributeValueHasRedline = false;
        AttributeSourceIsDefault = false;
        AttributeSourceIsUserEntry = false;
        _settingAttributes = false;
    }

    /// <summary>
    /// Copies the selected row into the editor under the guard; clearing the selection resets the
    /// editor to empty text, the original brush and neither source flag.
    /// </summary>
    private void OnAttributeSelectionChanged()
    {
        _settingAttributes = true;
        AttributeRowViewModel? row = SelectedAttributeRow;
        if (row is not null)
        {
            AttributeValueText = row.Value;
            AttributeDescriptionText = row.Attribute.Template?.Description ?? string.Empty;
            AttributeValueForeground = row.ValueForeground;
            AttributeValueHasRedline = row.HasRedline;
            AttributeSourceIsDefault = row.Attribute.IsDefault;
            AttributeSourceIsUserEntry = !row.Attribute.IsDefault;
        }
        else
        {
            AttributeValueText = string.Empty;
            AttributeDescriptionText = string.Empty;
            AttributeValueForeground = OriginalBrush;
            AttributeValueHasRedline = false;
            AttributeSourceIsDefault = false;
            AttributeSourceIsUserEntry = false;
        }
        _settingAttributes = false;
    }
    /// <summary>
    /// Applies a user edit to the selected row's attribute and records it. The row shows the
    /// original value when the attribute still reports IsDefault after the edit, otherwise the
    /// edited one. Whether the row counts as redlined comes from comparing the new text with the
    /// original value's string. Example: original "5", typed "7" gives a red row and a comment
    /// saying change from '5' to '7'; typing "5" again gives a row in the original brush, yet a
    /// proposed value is still recorded.
    /// </summary>
    private void OnAttributeValueEdited(string? newValue)
    {
        AttributeRowViewModel? row = SelectedAttributeRow;
        if (row is null) return;

        Attr attr = row.Attribute;
        attr.EditedValue = newValue;

        string originalValue = attr.Value?.ToString() ?? string.Empty;
        row.Value = attr.IsDefault ? originalValue : (attr.EditedValue ?? originalValue);
        row.Source = attr.IsDefault ? "Default" : "User-entry";

        AttributeSourceIsDefault = attr.IsDefault;
        AttributeSourceIsUserEntry = !attr.IsDefault;
        
        // Without redlines, HierData or a source the edit stays on the attribute and row only, and
        // no redline flags change.
        if (RedLines is null || HierData is null || _attributeObject is null)
            return;

        AttributeEntityInfo? info = GetAttributeEntityInfo();
        // Sources other than design objects, tests and design attributes have no entity info and
        // are not recorded.
        if (info is null) return;

        string previousValue = originalValue;
        bool hasRedline = previousValue != newValue;

        row.HasRedline = hasRedline;
        row.ValueForeground = hasRedline ? RedlineBrush : OriginalBrush;
        AttributeValueForeground = hasRedline ? RedlineBrush : OriginalBrush;
        AttributeValueHasRedline = hasRedline;

        // The proposed value carries the old and new text under the attribute's template name,
        // which is the field name that LoadAttributes and the revert commands later look up. The
        // comment is then marked as a value-change request and unread.
        eXpressComment? ec = RedLines.AddNewProposedValue(HierData,
                info.Value.EntityType,
                new ProposedValue(
                    currentValue: previousValue,
                    newValue: newValue,
                    fieldType: FieldType.Attribute,
                    fieldTag: string.Empty,
                    fieldName: attr.Template?.Name ?? string.Empty),
                previousValue,
                info.Value.EntityID,
                0,
                eXpressCommentEntityType.Component);

        if (ec is not null)
        {
            ec.Label = $"Proposed change to '{info.Value.EntityType}' attribute ['{attr.Template?.Name}']: '{newValue}'";
            ec.CommentText = $"Change '{info.Value.EntityType}' attribute '{attr.Template?.Name}' from '{previousValue}' to '{newValue}'";
            ec.Type = CommentType.RequestValueChange;
            ec.Status = CommentStatus.Unread;
        }
    }
    /// <summary>
    /// Undoes a pending edit of the selected row after the user confirms with OK. The message box
    /// is modal over the desktop main window when one exists, otherwise shown on its own. The row
    /// and editor go back to the attribute's Value text under the guard; then the stored comment
    /// for this field, if it carries a proposed value, is removed from the model's comments with
    /// notification.
    /// </summary>
    private async void OnRevertAttributeValue()
    {
        AttributeRowViewModel? row = SelectedAttributeRow;
        if (row is null) return;

        var dialog = MessageBoxManager.GetMessageBoxStandard(
            "Confirm Revert",
            "Select OK to confirm reverting to the original value.",
            ButtonEnum.OkCancel, Icon.Info, windowStartupLocation: WindowStartupLocation.CenterScreen);
        Avalonia.Controls.Window? owner = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        ButtonResult result = owner is not null
            ? await dialog.ShowWindowDialogAsync(owner)
            : await dialog.ShowAsync();

        if (result != ButtonResult.Ok) return;

        Attr attr = row.Attribute;
        string originalValue = attr.Value?.ToString() ?? string.Empty;

        _settingAttributes = true;
        row.Value = originalValue;
        row.HasRedline = false;
        row.ValueForeground = OriginalBrush;
        AttributeValueText = originalValue;
        AttributeValueForeground = OriginalBrush;
        AttributeValueHasRedline = false;
        _settingAttributes = false;

        if (RedLines is not null && HierData is not null)
        {
            AttributeEntityInfo? info = GetAttributeEntityInfo();
            if (info is not null)
            {
                string modelExtId = HierData.Model_Ext_ID;
                eXpressEntityComments? eec = RedLines.FindByModelIDandEntityID(
                    modelExtId, info.Value.EntityID);
                eXpressComment? ec = eec?.FindByFieldName(attr.Template?.Name ?? string.Empty);
                if (ec?.ProposedValue is not null)
                {
                    eXpressComments? modelComments = RedLines.FindByModelID(modelExtId);
                    modelComments?.Remove(ec, notify: true);
                }
            }
        }
    }

    /// <summary>
    /// Resets a user-entered attribute to its stored Value after a Yes answer; an attribute already
    /// reporting IsDefault returns at once without asking. EditedValue is set to the Value text and
    /// the row reloads itself from the attribute, then the editor shows the default source. This
    /// path changes the attribute and the display only; RedLines is not touched.
    /// </summary>
    private async void OnRevertAttributeToDefault()
    {
        AttributeRowViewModel? row = SelectedAttributeRow;
        if (row is null || row.Attribute.IsDefault) return;

        var dialog = MessageBoxManager.GetMessageBoxStandard(
            "Confirm", "Revert to default value?",
            ButtonEnum.YesNo, Icon.Question, windowStartupLocation: WindowStartupLocation.CenterScreen);
        Avalonia.Controls.Window? owner = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        ButtonResult result = owner is not null
            ? await dialog.ShowWindowDialogAsync(owner)
            : await dialog.ShowAsync();

        if (result != ButtonResult.Yes) return;

        Attr attr = row.Attribute;
        string defaultValue = attr.Value?.ToString() ?? string.Empty;
        attr.EditedValue = defaultValue;

        _settingAttributes = true;
        row.RefreshFromAttr();
        row.HasRedline = false;
        row.ValueForeground = OriginalBrush;
        
        AttributeValueText = defaultValue;
        AttributeValueForeground = OriginalBrush;
        AttributeValueHasRedline = false;
        
        AttributeSourceIsDefault = true;
        AttributeSourceIsUserEntry = false;
        _settingAttributes = false;
    }

    /// <summary>
    /// Per-row revert used by the grid's command; it needs redlines and HierData before asking. The
    /// row is reset directly, and the editor fields are updated only when that row is also the
    /// selected one, so the editor keeps showing another selected row unchanged. The stored comment
    /// for the field is then removed as in OnRevertAttributeValue.
    /// </summary>
    private async void OnRevertAttributeInGrid(AttributeRowViewModel? row)
    {
        if (row is null || RedLines is null || HierData is null) return;

        var dialog = MessageBoxManager.GetMessageBoxStandard(
            "Confirm Revert",
            "Select OK to confirm reverting to the original value.",
            ButtonEnum.OkCancel, Icon.Info, windowStartupLocation: WindowStartupLocation.CenterScreen);
        Avalonia.Controls.Window? owner = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        ButtonResult result = owner is not null
            ? await dialog.ShowWindowDialogAsync(owner)
            : await dialog.ShowAsync();

        if (result != ButtonResult.Ok) return;

        Attr attr = row.Attribute;
        string originalValue = attr.Value?.ToString() ?? string.Empty;
        row.Value = originalValue;
        row.HasRedline = false;
        row.ValueForeground = OriginalBrush;

        if (ReferenceEquals(SelectedAttributeRow, row))
        {
            _settingAttributes = true;
            AttributeValueText = originalValue;
            AttributeValueForeground = OriginalBrush;
            AttributeValueHasRedline = false;
            _settingAttributes = false;
        }

        AttributeEntityInfo? info = GetAttributeEntityInfo();
        if (info is not null)
        {
            string modelExtId = HierData.Model_Ext_ID;
            eXpressEntityComments? eec = RedLines.FindByModelIDandEntityID(
                    modelExtId, info.Value.EntityID);
            eXpressComment? ec = eec?.FindByFieldName(attr.Template?.Name ?? string.Empty);
            if (ec?.ProposedValue is not null)
            {
                eXpressComments? modelComments = RedLines.FindByModelID(modelExtId);
                modelComments?.Remove(ec, notify: true);
            }
        }
    }

    // Returns entity type and id for the current attribute source, or null if unknown.
    private AttributeEntityInfo? GetAttributeEntityInfo()
    {
        // The DesignObject test runs first, so a source matching more than one case is recorded as
        // a Component. Example: a Test with ID 12 gives (Test, 12); a DesignAttributes with ID 3
        // gives (Design, 3).
        if (_attributeObject is null) return null;
        if (_attributeObject is DesignObject designObj)
            return new AttributeEntityInfo { EntityType = eXpressCommentEntityType.Component, EntityID = designObj.ID };
        if (_attributeObject is Test test)
            return new AttributeEntityInfo { EntityType = eXpressCommentEntityType.Test, EntityID = test.ID };
        if (_attributeObject is DesignAttributes da)
            return new AttributeEntityInfo { EntityType = eXpressCommentEntityType.Design, EntityID = da.ID };
        return null;
    }

    /// <summary>
    /// Pair returned by GetAttributeEntityInfo; as a struct it comes back as a nullable, which
    /// callers read through Value.
    /// </summary>
    private struct AttributeEntityInfo
    {
        public eXpressCommentEntityType EntityType;
        public int EntityID;
    }
    #endregion
    #region tab 6 properties - item details

    public bool NetDetailsVisible
    {
        get => _netDetailsVisible;
        set
        {
            if (SetProperty(ref _netDetailsVisible, value))
                NetDetailsTab.IsVisible = value;
        }
    }

    /// <summary>
    /// Each Set*Details method first sets the visibility flags, then gives the tab the current
    /// HierData, redlines and read-only state before the object, so the tab loads against that
    /// context. An object detail also feeds the failure-mode and state tabs, which receive null
    /// when the object is not an IItemObject.
    /// </summary>
    public void SetDetailsObject(DesignObject designObject)
    {
        ObjectDetailsVisible = designObject is not null;
        NetDetailsVisible = false;
        PortDetailsVisible = false;
        ObjectDetailsTab.SetContext(HierData, RedLines, IsCommentReadOnly);
        ObjectDetailsTab.SetDetailsObject(designObject);
        FailureModesTab.SetContext(HierData, RedLines, IsCommentReadOnly);
        FailureModesTab.SetItemObject(designObject as IItemObject);
        ObjectStatesTab.SetContext(HierData, RedLines, IsCommentReadOnly);
        ObjectStatesTab.SetItemObject(designObject as IItemObject, Design);
    }

    public void SetNetDetails(Net net)
    {
        NetDetailsVisible = net is not null;
        ObjectDetailsVisible = false;
        PortDetailsVisible = false;
        NetDetailsTab.SetContext(HierData, RedLines, IsCommentReadOnly);
        NetDetailsTab.SetNet(net);
    }

    public void SetPortDetails(Port port)
    {
        PortDetailsVisible = port is not null;
        ObjectDetailsVisible = false;
        NetDetailsVisible = false;
        PortDetailsTab.SetContext(HierData, RedLines, IsCommentReadOnly);
        PortDetailsTab.SetPort(port);
        // A port also feeds the output-function tab, which is given the port together with the
        // design.
        OutputFunctionDetailsTab.SetData(port, Design);
    }

    public void SetTestDetails(Test test)
    {
        TestDetailsVisible = test is not null;
        ObjectDetailsVisible = false;
        NetDetailsVisible = false;
        TestDetailsTab.SetContext(HierData, RedLines, IsCommentReadOnly);
        TestDetailsTab.SetTest(test);
    }
    #endregion
    /// <summary>
    /// Unhooks every handler this document added, disposes the layout it created, and disposes the
    /// design, session, diagnostic and redlines only when it owns them; in both cases the
    /// references are then cleared. A second call finds these fields null and skips every branch,
    /// leaving only the final assignments.
    /// </summary>
    public void Dispose()
    {
        if (_zoomController is not null)
        {
            _zoomController.ZoomModeChanged -= OnCanvasZoomModeChanged;
            _zoomController = null;
        }
        if (_viewLayout is not null)
        {
            _viewLayout.ZoomChanged -= OnLayoutZoomChanged;
            if (_viewLayout is DesignViewLayout designLayout)
                designLayout.SelectedObjects.SelectedObjectsChanged -= OnSelectedObjectsChanged;
            _viewLayout.Dispose();
            _viewLayout = null;
        }
        if (_session is not null)
        {
            _session.ViewModeChanged -= OnSessionViewModeChanged;
        }
        // A document opened through the assembly constructor shares these objects with its source
        // and so must not dispose them.
        if (_ownsDesign)
        {
            RedLines?.Dispose();
            _session?.Dispose();
            _diagnostic?.Dispose();
            Design?.Dispose();
        }
        RedLines = null!;
        _session = null;
        _diagnostic = null;
        Design = null;
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Builds the top-level folders of the navigation tree for the current HierData level. The
    /// parent is resolved from HierData.ParentID: an Item gives that item's ID with object ID 0, an
    /// ItemObject gives its own ID as object ID and its parent item's ID, and anything else keeps
    /// item ID 1000 and object ID 0. Elements are counted here only to decide which folders get a
    /// lazy filler; their child nodes are built by those fillers. Folders are appended to
    /// ProjectNodes without clearing it.
    /// </summary>
    public void FillTreeView()
    {
        if (Design is null) return;
        ProjectData? design = Design;
        if (HierData is null) return;
        IItemObject? obj = design.FindItemByObjectID(HierData.ParentID);
        int parent_Item_ID = 1000, parent_Object_ID = 0;
        Item? item = obj as Item;
        if (item is not null)
            parent_Item_ID = item.ID;
        else
        {
            ItemObject? itemObj = obj as ItemObject;
            if (itemObj is not null)
            {
                parent_Object_ID = itemObj.ID;
                // An item object with no parent item gets item ID 0.
                parent_Item_ID = itemObj.ParentItem?.ID ?? 0;
            }
        }

        var componentItems =  new List<IItemObject>();
        var assemblyItems =  new List<IItemObject>();
        var ioObjectItems =  new List<IoObject>();
        var annObjectItems =  new List<AnnoObject>();
        var netItems =  new List<Net>();
        
        foreach (Item? baseItem in design.Items)
        {
            // Example: at a level with parent item 7 and object 0, an item with Parent_Item_ID 7
            // and Parent_Object_ID 0 is counted as an assembly or a component according to
            // IsAssembly.
            if (baseItem.Parent_Item_ID == parent_Item_ID && baseItem.Parent_Object_ID == parent_Object_ID)
            {
                if (baseItem.IsAssembly)
                    assemblyItems.Add(baseItem);
                else
                    componentItems.Add(baseItem);
                //multi-object item - add descendant objects compatible with parent criteria
                if (baseItem.Objects.Count > 1)
                {
                    foreach (ItemObject? itemObject in baseItem.Objects)
                    {
                        if (itemObject.Parent_Item_ID == parent_Item_ID && itemObject.Parent_Object_ID == parent_Object_ID)
                        {
                            if (itemObject.IsAssembly)
                                assemblyItems.Add(itemObject);
                            else
                                componentItems.Add(itemObject);
                        }
                    }
                }
            }
        }

        foreach (IoObject? io in design.IoObjects)
        {
            if (io.Parent_Item_ID == parent_Item_ID && io.Parent_Object_ID == parent_Object_ID) 
                ioObjectItems.Add(io);
        }
        
        foreach (AnnoObject? ao in design.AnnoObjects)
        {
            if (ao.Parent_Item_ID == parent_Item_ID && ao.Parent_Object_ID == parent_Object_ID) 
                annObjectItems.Add(ao);
        }
        
        foreach (Net? net in design.Nets)
        {
            if (net.Parent_Item_ID == parent_Item_ID && net.Parent_Object_ID == parent_Object_ID) 
                netItems.Add(net);
        }
        
        // Populate tree with the top-level node headings, sorting and child nodes: done lazily for performance
        var componentsFolder = new DesignViewerTreeNode(null, "COMPONENTS");
        // A folder with nothing to count is still added, only without a lazy filler; each filler
        // captures the design and the two parent IDs resolved above.
        if (componentItems.Count > 0)
            componentsFolder.SetLazy(n => FillComponents(n, design, parent_Item_ID, parent_Object_ID));
        ProjectNodes.Add(componentsFolder);

        var assembliesFolder = new DesignViewerTreeNode(null, "ASSEMBLIES");
        if (assemblyItems.Count > 0)
            assembliesFolder.SetLazy(n => FillAssemblies(n, design, parent_Item_ID, parent_Object_ID));
        ProjectNodes.Add(assembliesFolder);

        var ioFlagsFolder = new DesignViewerTreeNode(null, "I/O FLAGS");
        if (ioObjectItems.Count > 0)
            ioFlagsFolder.SetLazy(n => FillIoFlags(n, design, parent_Item_ID, parent_Object_ID));
        ProjectNodes.Add(ioFlagsFolder);

        var annotationsFolder = new DesignViewerTreeNode(null, "ANNOTATIONS");
        if (annObjectItems.Count > 0)
            annotationsFolder.SetLazy(n => FillAnnotations(n, design, parent_Item_ID, parent_Object_ID));
        ProjectNodes.Add(annotationsFolder);

        var netFolder = new DesignViewerTreeNode(null, "NETS");
        if (netItems.Count > 0)
            netFolder.SetLazy(n => FillNets(n, design, parent_Item_ID, parent_Object_ID));
        ProjectNodes.Add(netFolder);

        // Design states, maintenance procedures and test groups are listed only at the level whose
        // ParentID is 1000; the maintenance and test-group fillers check this again.
        if (HierData.ParentID == 1000)
        {
            var statesFolder = new DesignViewerTreeNode(null, "DESIGN STATES");
            if (design.DesignStates.Count > 0)
                statesFolder.SetLazy(n => FillDesignStates(n, design, HierData));
            ProjectNodes.Add(statesFolder);

            var maintFolder = new DesignViewerTreeNode(null, "MAINTENANCE PROCEDURES");
            if (design.MaintenanceProcedures.Count > 0)
                maintFolder.SetLazy(n => FillMaintenanceProcedures(n, design, HierData));
            ProjectNodes.Add(maintFolder);

            var testGroupsFolder = new DesignViewerTreeNode(null, "TEST GROUPS");
            if (design.TestGroups.Count > 0)
                testGroupsFolder.SetLazy(n => FillTestGroupsLazy(n, design, HierData));
            ProjectNodes.Add(testGroupsFolder);
        }
    }

    /// <summary>
    /// Lists non-assembly Items at the given parent in name order. An item node gets lazy children
    /// when it has ports or at least two objects, so objects of multi-object items appear under
    /// their item through FillItemChildren.
    /// </summary>
    private static void FillComponents(DesignViewerTreeNode folder, ProjectData design, int parent_Item_ID, int parent_Object_ID)
    {
        var sorted = design.Items.ToList();
        sorted.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));
        foreach (Item item in sorted)
        {
            if (item.IsAssembly || item.Parent_Item_ID != parent_Item_ID || item.Parent_Object_ID != parent_Object_ID) continue;
            DesignViewerTreeNode itemNode = new DesignViewerTreeNode(folder, item.Name, item);
            bool hasPorts = item.Ports.Count > 0;
            bool hasObjects = item.Objects.Count >= 2;
            if (hasPorts || hasObjects)
                itemNode.SetLazy(n => FillItemChildren(n, item, design));
            folder.Children.Add(itemNode);
        }
    }

    /// <summary>
    /// Ports come first, then the item's non-assembly objects in name order, each with its own lazy
    /// port list; an item with fewer than two objects shows ports only.
    /// </summary>
    private static void FillItemChildren(DesignViewerTreeNode itemNode, Item item, ProjectData design)
    {
        AddPortNodes(itemNode, item.Ports, design);
        if (item.Objects.Count >= 2)
        {
            var sortedObjs = item.Objects.ToList();
            sortedObjs.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));
            foreach (ItemObject obj in sortedObjs)
            {
                if (obj.IsAssembly) continue;
                DesignViewerTreeNode objNode = new DesignViewerTreeNode(itemNode, obj.Name, obj);
                if (obj.Ports.Count > 0)
                    objNode.SetLazy(n => AddPortNodes(n, obj.Ports, design));
                itemNode.Children.Add(objNode);
            }
        }
    }

    /// <summary>
    /// Collects assembly Items at the given parent together with the assembly objects of every item
    /// at that parent, then sorts them all by name, so items and objects interleave.
    /// </summary>
    private static void FillAssemblies(DesignViewerTreeNode folder, ProjectData design, int parent_Item_ID, int parent_Object_ID)
    {
        var list = new List<IItemObject>();
        foreach (Item item in design.Items)
        {
            if (item.Parent_Item_ID == parent_Item_ID && item.Parent_Object_ID == parent_Object_ID)
            {
                if (item.IsAssembly) list.Add(item);
                foreach (ItemObject obj in item.Objects)
                    if (obj.IsAssembly) list.Add(obj);
            }
        }
        list.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));
        foreach (IItemObject asm in list)
        {
            DesignViewerTreeNode asmNode = new DesignViewerTreeNode(folder, asm.Name, asm);
            if (asm.Ports.Count > 0) asmNode.SetLazy(n => AddPortNodes(n, asm.Ports, design));
            folder.Children.Add(asmNode);
        }
    }

    /// <summary>
    /// Passes no design to AddPortNodes, so ports under I/O flags get no function children.
    /// </summary>
    private static void FillIoFlags(DesignViewerTreeNode folder, ProjectData design, int parent_Item_ID, int parent_Object_ID)
    {
        var sorted = design.IoObjects.ToList();
        sorted.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));
        foreach (IoObject io in sorted)
        {
            if (io.Parent_Item_ID != parent_Item_ID || io.Parent_Object_ID != parent_Object_ID) continue;
            DesignViewerTreeNode ioNode = new DesignViewerTreeNode(folder, io.Name, io);
            if (io.Ports.Count > 0) ioNode.SetLazy(n => AddPortNodes(n, io.Ports, null));
            folder.Children.Add(ioNode);
        }
    }

    private static void FillAnnotations(DesignViewerTreeNode folder, ProjectData design, int parent_Item_ID, int parent_Object_ID)
    {
        var sorted = design.AnnoObjects.ToList();
        sorted.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));
        foreach (AnnoObject obj in sorted)
            if (obj.Parent_Item_ID == parent_Item_ID && obj.Parent_Object_ID == parent_Object_ID)
                folder.Children.Add(new DesignViewerTreeNode(folder, obj.Name, obj));
    }

    /// <summary>
    /// Nets are filtered by parent and sorted by name; like I/O flags, their ports are added
    /// without a design and so get no function children.
    /// </summary>
    private static void FillNets(DesignViewerTreeNode folder, ProjectData design, int parent_Item_ID, int parent_Object_ID)
    {
        var sorted = design.Nets.ToList();
        sorted.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));
        foreach (Net net in sorted)
        {
            if (net.Parent_Item_ID != parent_Item_ID || net.Parent_Object_ID != parent_Object_ID) continue;
            DesignViewerTreeNode netNode = new DesignViewerTreeNode(folder, net.Name, net);
            if (net.Ports.Count > 0) netNode.SetLazy(n => AddPortNodes(n, net.Ports, null));
            folder.Children.Add(netNode);
        }
    }

    /// <summary>
    /// Keeps only the states whose Instance_ID equals the HierData's, in name order.
    /// </summary>
    private static void FillDesignStates(DesignViewerTreeNode folder, ProjectData design, HierData hierData)
    {
        string instanceID = hierData.Instance_ID;
        var sorted = design.DesignStates.ToList();
        sorted.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));
        foreach (DesignState ds in sorted)
            if (ds.Instance_ID == instanceID)
                folder.Children.Add(new DesignViewerTreeNode(folder, ds.Name, ds));
    }

    /// <summary>
    /// Instance method rather than static because its action filler sorts with
    /// CompareMaintenanceActions, which reads the Design property.
    /// </summary>
    private void FillMaintenanceProcedures(DesignViewerTreeNode folder, ProjectData design, HierData hierData)
    {
        if (hierData.ParentID != 1000) return;
        var sorted = design.MaintenanceProcedures.ToList();
        sorted.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));
        foreach (MaintenanceProcedure mp in sorted)
        {
            DesignViewerTreeNode mpNode = new DesignViewerTreeNode(folder, mp.Name, mp);
            if (mp.Actions.Count > 0) mpNode.SetLazy(n => FillMaintenanceActions(n, mp, design));
            folder.Children.Add(mpNode);
        }
    }

    /// <summary>
    /// Actions are ordered by their item's context name; actions whose DesignItem is not found in
    /// design.Items are left out of the tree.
    /// </summary>
    private void FillMaintenanceActions(DesignViewerTreeNode mpNode, MaintenanceProcedure mp, ProjectData design)
    {
        var sorted = mp.Actions.ToList();
        sorted.Sort(CompareMaintenanceActions);
        foreach (MaintenanceAction ma in sorted)
        {
            Item? compItem = design.Items.Find(ma.DesignItem);
            if (compItem is not null) mpNode.Children.Add(new DesignViewerTreeNode(mpNode, compItem.GetContextName(), compItem));
        }
    }

    /// <summary>
    /// Builds the test groups into a hierarchy keyed by ID, then adds only the top-level groups,
    /// those with Parent_ID 0. A group whose parent ID is not found is attached nowhere and does
    /// not appear, and SortedList.Add throws on a repeated ID. All tests are sorted by name once,
    /// and that same list is captured by every lazy filler below, so tests appear in name order
    /// under each group.
    /// </summary>
    private static void FillTestGroupsLazy(DesignViewerTreeNode folder, ProjectData design, HierData hierData)
    {
        if (hierData.ParentID != 1000) return;
        var allGroups = new SortedList<int, HierTestGroup>();
        foreach (TestGroup tg in design.TestGroups) allGroups.Add(tg.ID, new HierTestGroup(tg));
        var topLevel = new List<HierTestGroup>();
        foreach (HierTestGroup htg in allGroups.Values)
        {
            if (htg.TestGroup.Parent_ID == 0) topLevel.Add(htg);
            else { HierTestGroup parent; if (allGroups.TryGetValue(htg.TestGroup.Parent_ID, out parent)) parent.Children.Add(htg); }
        }
        var tests = design.Tests.ToList();
        tests.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));
        foreach (HierTestGroup htg in topLevel)
        {
            DesignViewerTreeNode tgNode = new DesignViewerTreeNode(folder, htg.TestGroup.Name, htg.TestGroup);
            htg.Node = tgNode;
            // A group is expandable when it has child groups or any test names its ID in
            // TestGroup_ID.
            bool hasChildren = htg.Children.Count > 0 || tests.Exists(t => t.TestGroup_ID == htg.TestGroup.ID);
            if (hasChildren) tgNode.SetLazy(n => FillTestGroupChildren(n, htg, tests, allGroups, design, hierData));
            folder.Children.Add(tgNode);
        }
    }

    /// <summary>
    /// Fills one group: child groups sorted by name, each with its own lazy filler when it has
    /// children, then the group's tests in name order. Tests that have a procedure get a lazy
    /// filler that builds their coverage details.
    /// </summary>
    private static void FillTestGroupChildren(DesignViewerTreeNode groupNode, HierTestGroup htg,
        List<Test> allTests, SortedList<int, HierTestGroup> allGroups, ProjectData design, HierData hierData)
    {
        if (htg.Children.Count > 0)
        {
            htg.Children.Sort((a, b) => StringUtil.PartialCompare(a.TestGroup.Name, b.TestGroup.Name));
            foreach (HierTestGroup child in htg.Children)
            {
                DesignViewerTreeNode childNode = new DesignViewerTreeNode(groupNode, child.TestGroup.Name, child.TestGroup);
                child.Node = childNode;
                bool childHasChildren = child.Children.Count > 0 || allTests.Exists(t => t.TestGroup_ID == child.TestGroup.ID);
                if (childHasChildren) childNode.SetLazy(n => FillTestGroupChildren(n, child, allTests, allGroups, design, hierData));
                groupNode.Children.Add(childNode);
            }
        }
        foreach (Test test in allTests)
        {
            if (test.TestGroup_ID != htg.TestGroup.ID) continue;
            DesignViewerTreeNode testNode = new DesignViewerTreeNode(groupNode, test.Name, test);
            if (test.Procedure is not null)
                testNode.SetLazy(n => AddTestCoverages(n, test, groupNode, design, hierData));
            groupNode.Children.Add(testNode);
        }
    }

    /// <summary>
    /// Builds the detail nodes under a test. The procedure's TestType picks the locations heading
    /// and whether locations are shown, and adds extra nodes for hierarchical and effect tests.
    /// Children are then added in a fixed order: locations, stimuli, selected states, then one
    /// coverage folder per coverage category, each holding the covered failure modes and functions
    /// under their items.
    /// </summary>
    private static void AddTestCoverages(DesignViewerTreeNode testNode, Test test, DesignViewerTreeNode groupNode, ProjectData design, HierData hierData)
    {
        if (test.Procedure is null) return;

        string coverageCategoryName = "Coverage";
        bool hasLocation = true;
        string locationName = "Location";

        switch (test.Procedure.TestType)
        {
            case TestType.Operational:
            case TestType.UserInitiated: locationName = "Measurement Location"; break;
            case TestType.Probe: locationName = "Functions Being Tested"; break;
            case TestType.Signature: locationName = "Location(s) for Testing"; break;
            case TestType.Inspection: hasLocation = false; break;
            // A hierarchical test shows itself as the inherited lower-level test under its own
            // folder, with an icon chosen from TreeTestType; the second switch then applies that
            // underlying type's location and heading rules. For underlying types not listed there,
            // hasLocation stays true and the heading stays "Location".
            case TestType.Hierarchical:
                DesignViewerTreeNode insertedTestsNode = new DesignViewerTreeNode(testNode, "Inherited Lower-Level Test") { IsExpanded = true, IconOverride = "avares://DesignViewer/SvgImages/FolderOpen16.svg" };
                string typeImage;
                switch (test.Procedure.TreeTestType)
                {
                    case TestType.Operational: typeImage = "avares://DesignViewer/SvgImages/OpTest.svg"; break;
                    case TestType.UserInitiated: typeImage = "avares://DesignViewer/SvgImages/UserInitTest.svg"; break;
                    case TestType.Probe: typeImage = "avares://DesignViewer/SvgImages/ProbeTest.svg"; break;
                    case TestType.Signature: typeImage = "avares://DesignViewer/SvgImages/SigTest.svg"; break;
                    case TestType.Inspection: typeImage = "avares://DesignViewer/SvgImages/InspectTest.svg"; break;
                    case TestType.Hierarchical: typeImage = "avares://DesignViewer/SvgImages/HierTest.svg"; break;
                    case TestType.Group: typeImage = "avares://DesignViewer/SvgImages/GroupTest.svg"; break;
                    case TestType.Effect: typeImage = "avares://DesignViewer/SvgImages/efftest.svg"; break;
                    case TestType.BIT: typeImage = "avares://DesignViewer/SvgImages/BITTest.svg"; break;
                    case TestType.FaultTest: typeImage = "avares://DesignViewer/SvgImages/FaultGroup.svg"; break;
                    case TestType.DiagnosticProc:
                    case TestType.MultipleOutcome: typeImage = "avares://DesignViewer/SvgImages/GroupTest.svg"; break;
                    default: typeImage = "avares://DesignViewer/SvgImages/Test16.svg"; break;
                }
                switch (test.Procedure.TreeTestType)
                {
                    case TestType.Group:
                    case TestType.Signature:
                    case TestType.Effect:
                    case TestType.BIT:
                    case TestType.FaultTest:
                    case TestType.DiagnosticProc:
                    case TestType.MultipleOutcome:
                        hasLocation = false;
                        break;
                    case TestType.Inspection:
                        hasLocation = false;
                        coverageCategoryName = "Object being Inspected";
                        break;
                }
                DesignViewerTreeNode insertedTestNode = new DesignViewerTreeNode(insertedTestsNode, test.Name, test) { IconOverride = typeImage };
                insertedTestsNode.Children.Add(insertedTestNode);
                testNode.Children.Add(insertedTestsNode);
                break;
            case TestType.Group: hasLocation = false; break;
            // An effect test adds a Failure Effect folder holding a node named after the test with
            // no tag object.
            case TestType.Effect:
                hasLocation = false;
                coverageCategoryName = "Failures Covered by Test";
                DesignViewerTreeNode effectNode = new DesignViewerTreeNode(testNode, "Failure Effect") { IsExpanded = true, IconOverride = "avares://DesignViewer/SvgImages/FolderOpen16.svg" };
                DesignViewerTreeNode expandedEffectNode = new DesignViewerTreeNode(effectNode, test.Name, null!) { IconOverride = "avares://DesignViewer/SvgImages/General Effect.svg" };
                effectNode.Children.Add(expandedEffectNode);
                testNode.Children.Add(effectNode);
                break;
            // Any other type, including one not listed, shows no locations.
            default:
                hasLocation = false;
                break;
        }

        BuildLocationNodes(testNode, hasLocation, design, test, locationName, hierData);
        BuildStimuliNodes(testNode, design, test);
        BuildTestStateNodes(testNode, design, test);

        // Unknown means each category decides pass or fail for itself; a single coverage, or two
        // coverages with equal hash codes, fix it for every category.
        LocalCoverageType currentCoverageType = LocalCoverageType.Unknown;
        var categories = new List<(Coverage cov, string name, int id, bool isPass, bool isFail)>();

        // One coverage gives one folder named with the type-specific heading, for example
        // "Failures Covered by Test" for an effect test.
        if (test.Coverages.Count == 1)
        {
            Coverage cov = test.Coverages[0];
            int covID = cov.GetHashCode();
            bool pass = cov.CoverageType == CoverageType.Pass;
            categories.Add((cov, coverageCategoryName, covID, pass, !pass));
            currentCoverageType = pass ? LocalCoverageType.Pass : LocalCoverageType.Fail;
        }
        else if (test.Coverages.Count == 2)
        {
            // Two coverages whose hash codes are equal are merged into one folder with the
            // type-specific heading and type Both; otherwise each is named by its ToString.
            Coverage cov1 = test.Coverages[0]; Coverage cov2 = test.Coverages[1];
            int id1 = cov1.GetHashCode();
            int id2 = cov2.GetHashCode();
            bool pass1 = cov1.CoverageType == CoverageType.Pass;
            categories.Add((cov1, cov1.ToString(), id1, pass1, !pass1));
            if (id1 == id2) { categories[0] = (cov1, coverageCategoryName, id1, pass1, !pass1); currentCoverageType = LocalCoverageType.Both; }
            else
            {
                bool pass2 = cov2.CoverageType == CoverageType.Pass;
                categories.Add((cov2, cov2.ToString(), id2, pass2, !pass2));
            }
        }
        else
        {
            // Zero or more than two coverages are taken in reverse index order. A failing coverage
            // is renamed from the names of its outcomes found in the procedure: outcomes A and B
            // give the coverage type followed by " Coverage: A,B"; with no named outcome it keeps
            // its ToString.
            for (int i = test.Coverages.Count - 1; i >= 0; i--)
            {
                Coverage cov = test.Coverages[i];
                bool pass = cov.CoverageType == CoverageType.Pass;
                string covName = cov.ToString();
                if (!pass)
                {
                    var names = new System.Text.StringBuilder();
                    foreach (int outcomeID in cov.Outcome_IDs)
                    {
                        TestOutcome? outcome = test.Procedure.Outcomes.Find(outcomeID);
                        if (outcome is not null && !string.IsNullOrWhiteSpace(outcome.Name))
                        {
                            if (names.Length > 0) names.Append(',');
                            names.Append(outcome.Name);
                        }
                    }
                    if (names.Length > 0) covName = $"{cov.CoverageType} Coverage: {names}";
                }
                categories.Add((cov, covName, cov.GetHashCode(), pass, !pass));
            }
        }
        // Categories are added in reverse, so the list reversed by the loop above comes out in
        // original coverage order: [c0,c1,c2] is stored as [c2,c1,c0] and shown as c0, c1, c2.
        // With two distinct coverages the second one is shown first.
        for (int i = categories.Count - 1; i >= 0; i--)
        {
            (Coverage cov, string name, int id, bool isPass, bool isFail) = categories[i];
            // A fixed coverage type wins; otherwise the category's own pass flag chooses Pass or
            // Fail, which then sets the brush of the item nodes.
            LocalCoverageType coverageType = currentCoverageType switch { LocalCoverageType.Pass => LocalCoverageType.Pass, LocalCoverageType.Fail => LocalCoverageType.Fail, LocalCoverageType.Both => LocalCoverageType.Both, _ => (!isPass) ? LocalCoverageType.Fail : LocalCoverageType.Pass };
            DesignViewerTreeNode assessNode = new DesignViewerTreeNode(testNode, name) { IconOverride = "avares://DesignViewer/SvgImages/NDFolder16.svg" };
            // Failure modes and functions whose ID is not found, or which have no parent item, are
            // skipped.
            SortedIntList failIDs = cov.TestFailureMode_IDs;
            for (int j = 0; j < failIDs.Count; j++)
            {
                FailureMode? fm = design.FailureModes.Find(failIDs[j]);
                if (fm is not null) { IItemObject? fmItem = fm.ParentItemObject; if (fmItem is not null) { DesignViewerTreeNode itemNode = FindOrAddItemNode(assessNode, fmItem, coverageType); itemNode.Children.Add(new DesignViewerTreeNode(itemNode, fm.ToString() ?? string.Empty, fm) { IconOverride = "avares://DesignViewer/SvgImages/FailureMode.svg", TextBrush = new SolidColorBrush(Color.FromRgb(0, 0, 168), 1.0) }); } }
            }
            failIDs = cov.TestFunction_IDs;
            for (int j = 0; j < failIDs.Count; j++)
            {
                Function? fn = design.Functions.Find(failIDs[j]);
                if (fn is not null) { IItemObject? fnItem = fn.ParentItemObject; if (fnItem is not null) { DesignViewerTreeNode itemNode = FindOrAddItemNode(assessNode, fnItem, coverageType); itemNode.Children.Add(new DesignViewerTreeNode(itemNode, fn.ToString() ?? string.Empty, fn) { IconOverride = "avares://DesignViewer/SvgImages/Function.svg", TextBrush = new SolidColorBrush(Color.FromRgb(168, 0, 168), 1.0) }); } }
            }
            testNode.Children.Add(assessNode);
        }
    }

    /// <summary>
    /// Pass is green, Fail a fixed RGB colour, and Both or Unknown black.
    /// </summary>
    private static IBrush GetCoverageItemBrush(LocalCoverageType coverageType) => coverageType switch { LocalCoverageType.Pass => Brushes.Green, LocalCoverageType.Fail => new SolidColorBrush(Color.FromRgb(255, 99, 71), 1.0), _ => Brushes.Black };
    /// <summary>
    /// Assembly is checked first, so a multi-object assembly item gets the assembly icon.
    /// </summary>
    private static string GetItemIcon(IItemObject item)
    {
        if (item.IsAssembly) return "avares://DesignViewer/SvgImages/assembly.svg";
        if (item is Item i && i.Objects.Count > 1) return "avares://DesignViewer/SvgImages/moitem.svg";
        return "avares://DesignViewer/SvgImages/Component16.svg";
    }
    /// <summary>
    /// Returns the node for item inside container, first building the chain of its parent items so
    /// the item sits under its ancestors. Nodes are matched by reference on Tag, so a second
    /// failure mode of the same object reuses the same nodes. Example: a failure mode on object O
    /// of assembly A yields container, then A, then O. Newly created nodes get the item's icon and
    /// the coverage type's brush.
    /// </summary>
    private static DesignViewerTreeNode FindOrAddItemNode(DesignViewerTreeNode container, IItemObject item, LocalCoverageType coverageType)
    {
        if (item.ParentItemObject is not null) container = FindOrAddItemNode(container, item.ParentItemObject, coverageType);
        foreach (DesignViewerTreeNode child in container.Children) if (ReferenceEquals(child.Tag, item)) return child;
        var node = new DesignViewerTreeNode(container, item.Name, item) { IconOverride = GetItemIcon(item), TextBrush = GetCoverageItemBrush(coverageType) };
        container.Children.Add(node); return node;
    }

    /// <summary>
    /// Lists where a test applies, keeping only elements whose Parent_Item_ID equals the current
    /// level's ParentID; for an item object the check is on its parent item's Parent_Item_ID. The
    /// test's own locations are used first; only if none pass the filter are the appearance
    /// locations tried, and a net found there renames the heading to "Nets Being Tested". No folder
    /// is added when nothing remains.
    /// </summary>
    private static void BuildLocationNodes(DesignViewerTreeNode testNode, bool hasLocation, ProjectData design, Test test, string locationName, HierData hierData)
    {
        if (!hasLocation) return;
        int parentId = hierData.ParentID;
        var items = new List<object>();
        foreach (EVRALIX.Project.Tests.Location loc in test.Locations)
        {
            switch (loc.LocationType)
            {
                case LocationType.IoObject: IoObject? iot = design.IoObjects.Find(loc.ID); if (iot is not null && iot.Parent_Item_ID == parentId) items.Add(iot); break;
                case LocationType.Item: Item? mainItem = design.Items.Find(loc.ID); if (mainItem is not null && mainItem.Parent_Item_ID == parentId) items.Add(mainItem); break;
                case LocationType.ItemObject: IItemObject? itemObject = design.FindItemOrObjectByID(loc.ID); if (itemObject?.ParentItemObject?.Parent_Item_ID == parentId) items.Add(itemObject); break;
                case LocationType.Net: Net? net = design.Nets.Find(loc.ID); if (net is not null && net.Parent_Item_ID == parentId) items.Add(net); break;
            }
        }
        if (items.Count == 0 && test.Appearance is not null)
        {
            foreach (EVRALIX.Project.Tests.Location loc in test.Appearance.Locations)
            {
                switch (loc.LocationType)
                {
                    case LocationType.IoObject: IoObject? iot = design.IoObjects.Find(loc.ID); if (iot is not null && iot.Parent_Item_ID == parentId) items.Add(iot); break;
                    case LocationType.Item: Item? mainItem = design.Items.Find(loc.ID); if (mainItem is not null && mainItem.Parent_Item_ID == parentId) items.Add(mainItem); break;
                    case LocationType.ItemObject: IItemObject? itemObject = design.FindItemOrObjectByID(loc.ID); if (itemObject?.ParentItemObject?.Parent_Item_ID == parentId) items.Add(itemObject); break;
                    case LocationType.Net: Net? net = design.Nets.Find(loc.ID); if (net is not null && net.Parent_Item_ID == parentId) { items.Add(net); locationName = "Nets Being Tested"; } break;
                }
            }
        }
        if (items.Count == 0) return;
        DesignViewerTreeNode locationsFolder = new DesignViewerTreeNode(testNode, locationName){ IsExpanded = true, IconOverride = "avares://DesignViewer/SvgImages/FolderOpen16.svg" };
        foreach (object item in items)
        {
            string displayName;
            string imgPath;
            // IoObject and Item are matched before the general IItemObject case, so items keep
            // their plain name and only other item objects use their context name. Values of other
            // types are skipped.
            switch (item) {
                case IoObject io: displayName = io.Name;
                    imgPath = io.FlagType == FlagType.Bidirectional ? "avares://DesignViewer/SvgImages/BidirectionalFlag.svg" : "avares://DesignViewer/SvgImages/OutputFlag.svg"; break;
                case Item i: displayName = i.Name; imgPath = "avares://DesignViewer/SvgImages/Component16.svg"; break;
                case IItemObject ioo: displayName = ioo.GetContextName(); imgPath = "avares://DesignViewer/SvgImages/Component16.svg"; break;
                case Net net: displayName = net.Name; imgPath = "avares://DesignViewer/SvgImages/net.svg"; break;
                default: continue;
            }
            locationsFolder.Children.Add(new DesignViewerTreeNode(locationsFolder, displayName, item) { IconOverride = imgPath });
        }
        testNode.Children.Add(locationsFolder);
    }

    /// <summary>
    /// Lists the appearance's stimulus I/O flags whose Parent_Item_ID is 1000, in the order the
    /// appearance holds them. Input and other flag types share one icon; bidirectional flags get
    /// their own. The folder is added only when a flag was found.
    /// </summary>
    private static void BuildStimuliNodes(DesignViewerTreeNode testNode, ProjectData design, Test test)
    {
        if (test.Appearance is null || test.Appearance.Stimuli.Count == 0) return;
        
        DesignViewerTreeNode stimuliFolder = new DesignViewerTreeNode(testNode, "Stimuli")
            { IsExpanded = true, IconOverride = "avares://DesignViewer/SvgImages/FolderOpen16.svg" };
        
        foreach (int id in test.Appearance.Stimuli)
        {
            IoObject? io = design.IoObjects.Find(id);
            if (io is null || io.Parent_Item_ID != 1000) continue;
            string imgPath;
            switch (io.FlagType)
            {
                case FlagType.Input: imgPath = "avares://DesignViewer/SvgImages/InputFlag.svg"; break;
                case FlagType.Bidirectional: imgPath = "avares://DesignViewer/SvgImages/BidirectionalFlag.svg"; break;
                default: imgPath = "avares://DesignViewer/SvgImages/InputFlag.svg"; break;
            }
            stimuliFolder.Children.Add(new DesignViewerTreeNode(stimuliFolder, io.Name, io) { IconOverride = imgPath });
        }
        if (stimuliFolder.Children.Count > 0) testNode.Children.Add(stimuliFolder);
    }

    /// <summary>
    /// Shows the states a test enables and disables, with a checked icon for enabled and an
    /// unchecked one for disabled. If any state ID resolves to a design state, only design states
    /// are listed and object-state IDs are left out; otherwise object states are listed, labelled
    /// item name, hyphen, state name. Abbreviations are always added after the IDs. Nothing is
    /// added when all four lists are empty or no child results.
    /// </summary>
    private static void BuildTestStateNodes(DesignViewerTreeNode testNode, ProjectData design, Test test)
    {
        TestStates enabledStates = test.StateSettings.EnabledStates;
        TestStates disabledStates = test.StateSettings.DisabledStates;
        if (enabledStates.StateIDs.Count == 0 && enabledStates.StateAbbreviations.Count == 0
            && disabledStates.StateIDs.Count == 0 && disabledStates.StateAbbreviations.Count == 0)
            return;

        bool hasDesignState = false;
        bool hasItemState = false;
        foreach (int stateID in enabledStates.StateIDs)
        {
            if (design.DesignStates.Find(stateID) is not null) hasDesignState = true;
            if (design.ObjectStates.Find(stateID) is not null) hasItemState = true;
        }
        foreach (int stateID in disabledStates.StateIDs)
        {
            if (design.DesignStates.Find(stateID) is not null) hasDesignState = true;
            if (design.ObjectStates.Find(stateID) is not null) hasItemState = true;
        }

        // Example: one design state ID and one object state ID in the lists give the heading
        // "Selected Design States".
        string title = hasDesignState ? "Selected Design States" : hasItemState ? "Selected Object States" : "Selected States";
        DesignViewerTreeNode statesFolder = new DesignViewerTreeNode(testNode, title)
        {
            IsExpanded = true,
            IconOverride = "avares://DesignViewer/SvgImages/FolderOpen16.svg"
        };

        string enabledIcon = "avares://DesignViewer/SvgImages/control-check-box.svg";
        string disabledIcon = "avares://DesignViewer/SvgImages/control-check-box-nocheck.svg";

        if (hasDesignState)
        {
            foreach (int stateID in enabledStates.StateIDs)
            {
                DesignState? state = design.DesignStates.Find(stateID);
                if (state is not null)
                    statesFolder.Children.Add(new DesignViewerTreeNode(statesFolder, state.Name, state) { IconOverride = enabledIcon });
            }
            foreach (int stateID in disabledStates.StateIDs)
            {
                DesignState? state = design.DesignStates.Find(stateID);
                if (state is not null)
                    statesFolder.Children.Add(new DesignViewerTreeNode(statesFolder, state.Name, state) { IconOverride = disabledIcon });
            }
        }
        else if (hasItemState)
        {
            foreach (int stateID in enabledStates.StateIDs)
            {
                ObjectState? state = design.ObjectStates.Find(stateID);
                if (state is not null)
                {
                    // If the item is not found its null name concatenates as empty, so a state
                    // "On" is labelled "-On".
                    string label = design.Items.Find(state.Item_ID)?.Name + "-" + state.Name;
                    statesFolder.Children.Add(new DesignViewerTreeNode(statesFolder, label, state) { IconOverride = enabledIcon });
                }
            }
            foreach (int stateID in disabledStates.StateIDs)
            {
                ObjectState? state = design.ObjectStates.Find(stateID);
                if (state is not null)
                {
                    string label = design.Items.Find(state.Item_ID)?.Name + "-" + state.Name;
                    statesFolder.Children.Add(new DesignViewerTreeNode(statesFolder, label, state) { IconOverride = disabledIcon });
                }
            }
        }

        foreach (string abbrev in enabledStates.StateAbbreviations)
            statesFolder.Children.Add(new DesignViewerTreeNode(statesFolder, abbrev, abbrev) { IconOverride = enabledIcon });
        foreach (string abbrev in disabledStates.StateAbbreviations)
            statesFolder.Children.Add(new DesignViewerTreeNode(statesFolder, abbrev, abbrev) { IconOverride = disabledIcon });

        if (statesFolder.Children.Count > 0) testNode.Children.Add(statesFolder);
    }

    /// <summary>
    /// Adds ports in name order; function children are offered only when a design is given and the
    /// port lists function IDs.
    /// </summary>
    private static void AddPortNodes(DesignViewerTreeNode parent, System.Collections.Generic.IEnumerable<Port> ports, ProjectData? design)
    {
        var sorted = ports.ToList();
        sorted.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));
        foreach (Port port in sorted)
        {
            DesignViewerTreeNode portNode = new DesignViewerTreeNode(parent, port.Name, port);
            if (design is not null && port.FunctionIDs.Count > 0) portNode.SetLazy(n => FillPortFunctions(n, port, design));
            parent.Children.Add(portNode);
        }
    }

    /// <summary>
    /// Functions appear in FunctionIDs order; IDs with no function in the design are skipped.
    /// </summary>
    private static void FillPortFunctions(DesignViewerTreeNode portNode, Port port, ProjectData design)
    {
        foreach (int funcID in port.FunctionIDs)
        {
            Function? fn = design.Functions.Find(funcID);
            if (fn is not null) portNode.Children.Add(new DesignViewerTreeNode(portNode, fn.Name, fn));
        }
    }

    /// <summary>
    /// Orders maintenance actions by the context name of their design item. Actions whose item is
    /// not found sort before all others and equal to each other. Every pair compares as 0 when no
    /// design is loaded.
    /// </summary>
    private int CompareMaintenanceActions(MaintenanceAction a1, MaintenanceAction a2)
    {
        if (Design is null) return 0;
        Item? item1 = Design.Items.Find(a1.DesignItem);
        Item? item2 = Design.Items.Find(a2.DesignItem);
        if (item1 is null) return item2 is null ? 0 : -1;
        if (item2 is null) return 1;
        string name1 = item1.GetContextName();
        string name2 = item2.GetContextName();
        return StringUtil.PartialCompare(name1, name2);
    }

    /// <summary>
    /// Links a TestGroup to its child groups while FillTestGroupsLazy builds the hierarchy; Node
    /// records the tree node made for the group.
    /// </summary>
    private class HierTestGroup
    {
        public List<HierTestGroup> Children;
        public HierTestGroup(TestGroup testGroup) { TestGroup = testGroup; Children = new List<HierTestGroup>(); }
        public int HierID => TestGroup.ID;
        public TestGroup TestGroup { get; set; }
        public DesignViewerTreeNode? Node { get; set; }
    }

    /// <summary>
    /// Pass and Fail fix the item brush for a whole test, Both marks a merged pass and fail
    /// coverage, and Unknown lets each category decide.
    /// </summary>
    private enum LocalCoverageType
    { Unknown, Pass, Fail, Both }
}
