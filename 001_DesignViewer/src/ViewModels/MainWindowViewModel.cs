using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DesignViewer.Commenting;
using DesignViewer.HelpResources;
using DesignViewer.Services;
using DesignViewer.Views;
using Dock.Model.Controls;
using Dock.Model.Core;
using EVRALIX.Licensing;
using EVRALIX.Project.Design;
using EVRALIX.Utility;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;

namespace DesignViewer.ViewModels;

/// <summary>
/// The main window's hub: owns the dock layout, the recent designs and the redline licence, and
/// runs every menu and toolbar command against the active design document.
/// </summary>
public partial class MainWindowViewModel : ObservableObject
{
    private const string AppTitle = "eXpress Design Viewer";

    private readonly EdvDockFactory _factory = new();
    private readonly EDVLicenseManager _licenseManager = new();
    private DesignDocumentViewModel? _activeDocument;
    private ObjectPropertiesViewModel? _properties;
    private DiagnosticWindow? _diagnosticWindow;
    private bool _layoutClosed;

    [ObservableProperty] private string _title = AppTitle;
    [ObservableProperty] private IRootDock? _dockLayout;
    [ObservableProperty] private bool _isDiagnosticsAvailable;
    [ObservableProperty] private bool _isRedlinesAvailable;
    [ObservableProperty] private string _selectedViewIconPath = ViewIcon(DesignViewMode.DesignView);
    [ObservableProperty] private string _selectedViewLabel = ViewLabel(DesignViewMode.DesignView);

    /// <summary>
    /// The recent designs, newest first, as shown in File > Recent Designs.
    /// </summary>
    public RecentFilesManager Session { get; } = new();

    public DesignDocumentViewModel? ActiveDocument => _activeDocument;

    public MainWindowViewModel()
    {
        DockLayout = _factory.CreateLayout();
        _factory.InitLayout(DockLayout);
        _factory.ActiveDockableChanged += (_, e) =>
        {
            if (e.Dockable is DesignDocumentViewModel document)
                SetActiveDocument(document);
        };
        _factory.DockableClosed += (_, e) => OnDockableClosed(e.Dockable);

        Session.Load();

        // The redline licence is checked out once at start. A refused check (or a licence
        // component that cannot be created here) leaves RedLineIsLicensed false: documents open
        // read-only and the redline commands stay hidden.
        try
        {
            _licenseManager.CheckOutRedlineLicense(out _);
        }
        catch (Exception ex)
        {
            ErrorLog.Report(ex, "Redline licence check");
        }
    }

    /// <summary>
    /// The application's main window, or null before it exists or outside a desktop lifetime.
    /// </summary>
    public static Window? GetMainWindow()
        => (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

    /// <summary>
    /// Closes the dock layout once; App calls it both on window closing and on exit.
    /// </summary>
    public void CloseLayout()
    {
        if (_layoutClosed) return;
        _layoutClosed = true;
        _diagnosticWindow?.Close();
        if (DockLayout is IDock dock && dock.Close.CanExecute(null))
            dock.Close.Execute(null);
    }

    /// <summary>
    /// Opens the design at path in a new document tab and records it in the recent designs.
    /// Returns the new document, or null when the design could not be loaded.
    /// </summary>
    public DesignDocumentViewModel? OpenDesignFile(string path)
    {
        var document = new DesignDocumentViewModel(path, Path.GetFileNameWithoutExtension(path), canClose: true);
        if (document.Design is null)
        {
            document.Dispose();
            return null;
        }

        document.IsRedlineEditable = _licenseManager.RedLineIsLicensed;
        _factory.AddDesignDocument(document);
        Session.UpdateRecentFileList(path);
        SetActiveDocument(document);
        return document;
    }

    /// <summary>
    /// Opens an assembly of an open document in a new document tab on the same design.
    /// </summary>
    public DesignDocumentViewModel OpenAssembly(DesignDocumentViewModel source, IItemObject assembly)
    {
        var document = new DesignDocumentViewModel(source, assembly);
        _factory.AddDesignDocument(document);
        SetActiveDocument(document);
        return document;
    }

    private void SetActiveDocument(DesignDocumentViewModel? document)
    {
        if (_activeDocument is not null)
            _activeDocument.ViewModeChanged -= OnViewModeChanged;
        _activeDocument = document;
        if (document is not null)
            document.ViewModeChanged += OnViewModeChanged;

        Title = document is null ? AppTitle : $"{AppTitle} - {document.Title}";
        IsDiagnosticsAvailable = document?.Design is not null;
        IsRedlinesAvailable = document?.RedLines is not null && _licenseManager.RedLineIsLicensed;
        UpdateViewMode();
        if (document is not null)
            _properties?.SetDocument(document);
        OnPropertyChanged(nameof(ActiveDocument));
    }

    private void OnDockableClosed(IDockable? dockable)
    {
        if (dockable is not DesignDocumentViewModel closed) return;
        if (ReferenceEquals(closed, _activeDocument))
        {
            _properties?.Detach();
            SetActiveDocument(_factory.DocumentDock?.VisibleDockables?.OfType<DesignDocumentViewModel>().LastOrDefault());
        }
        closed.Dispose();
    }

    private void OnViewModeChanged(object sender, EVRALIX.Project.Events.ViewModeChangedArgs e) => UpdateViewMode();

    private void UpdateViewMode()
    {
        DesignViewMode mode = _activeDocument?.ViewMode ?? DesignViewMode.DesignView;
        SelectedViewIconPath = ViewIcon(mode);
        SelectedViewLabel = ViewLabel(mode);
    }

    private static string ViewIcon(DesignViewMode mode) => mode switch
    {
        DesignViewMode.DiagnosticView => "avares://DesignViewer/SvgImages/Session24.svg",
        DesignViewMode.TestView => "avares://DesignViewer/SvgImages/Test24.svg",
        _ => "avares://DesignViewer/SvgImages/eXpressDoc.svg",
    };

    private static string ViewLabel(DesignViewMode mode) => mode switch
    {
        DesignViewMode.DiagnosticView => "Diagnostic View",
        DesignViewMode.TestView => "Test View",
        _ => "Design View",
    };

    #region File commands
    [RelayCommand]
    private async Task OpenDesign()
    {
        Window? window = GetMainWindow();
        if (window is null) return;
        var files = await window.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Open Design",
            AllowMultiple = false,
        });
        string? path = files.Count > 0 ? files[0].TryGetLocalPath() : null;
        if (!string.IsNullOrEmpty(path))
            OpenDesignFile(path);
    }

    [RelayCommand]
    private void OpenRecentDesign(RecentFileEntry? entry)
    {
        if (entry is null) return;
        // A file that has gone missing is dropped from the list and nothing opens.
        string? path = Session.GetFilePathAt(entry.Index);
        if (path is not null)
            OpenDesignFile(path);
    }

    [RelayCommand]
    private async Task PrintDesign()
    {
        Window? window = GetMainWindow();
        if (window is null || _activeDocument?.ViewLayout is null) return;

        var printViewModel = new PrintDialogViewModel();
        var printDialog = new PrintDialog { DataContext = printViewModel };
        await printDialog.ShowDialog(window);
        if (!printViewModel.Accepted) return;

        var preview = printViewModel.CreatePreview(_activeDocument.ViewLayout);
        if (preview is not null)
            await new PrintPreviewDialog { DataContext = preview }.ShowDialog(window);
    }

    [RelayCommand]
    private async Task OpenCommentsPublisherOptions()
    {
        Window? window = GetMainWindow();
        if (window is not null)
            await new RedlineOptionsDialog().ShowDialog(window);
    }

    [RelayCommand]
    private async Task SaveRedlines()
    {
        Window? window = GetMainWindow();
        eXpressCommentsCollection? redLines = _activeDocument?.RedLines;
        if (window is null || redLines is null) return;

        bool? ok = await new SaveFileOptionsDialog(redLines).ShowDialog<bool?>(window);
        if (ok != true) return;

        var file = await window.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions { Title = "Save Redline File" });
        string? path = file?.TryGetLocalPath();
        if (!string.IsNullOrEmpty(path))
            await redLines.SaveXMLAsync(path, OverwritePrompt: true, SaveBackup: true);
    }

    [RelayCommand]
    private async Task LoadRedlines()
    {
        Window? window = GetMainWindow();
        DesignDocumentViewModel? document = _activeDocument;
        if (window is null || document?.RedLines is null) return;

        var files = await window.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Load Redline File",
            AllowMultiple = false,
        });
        string? path = files.Count > 0 ? files[0].TryGetLocalPath() : null;
        if (string.IsNullOrEmpty(path)) return;

        // The loaded comments join the document's redlines, model by model.
        eXpressCommentsCollection? loaded = eXpressCommentsCollection.LoadXML(path, Path.GetDirectoryName(document.DesignPath) ?? string.Empty);
        if (loaded is null) return;
        foreach (eXpressComments comments in loaded.ToList())
            document.RedLines.Add(comments, notify: true);
    }

    [RelayCommand]
    private async Task PublishToExpress()
    {
        Window? window = GetMainWindow();
        eXpressCommentsCollection? redLines = _activeDocument?.RedLines;
        if (window is null || redLines is null) return;

        var folders = await window.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = "Publish to eXpress",
            AllowMultiple = false,
        });
        string? directory = folders.Count > 0 ? folders[0].TryGetLocalPath() : null;
        if (string.IsNullOrEmpty(directory)) return;

        // The publisher written into each comments file is the one set in the publisher options.
        redLines.Publisher = new eXpressCommentsPublisher(RedlineOptions.PublisherName,
            RedlineOptions.PublisherDescription, RedlineOptions.PublisherLocation, RedlineOptions.PublisherContact);
        await redLines.SaveByModelExtIDAsync(directory);
    }

    [RelayCommand]
    private void Close() => GetMainWindow()?.Close();
    #endregion

    #region View commands
    [RelayCommand]
    private void ToggleDiagnostics()
    {
        if (_diagnosticWindow is not null)
        {
            _diagnosticWindow.Close();
            return;
        }
        if (_activeDocument?.Design is null) return;

        _diagnosticWindow = new DiagnosticWindow(_activeDocument);
        _diagnosticWindow.Closed += (_, _) => _diagnosticWindow = null;
        ShowOwned(_diagnosticWindow);
    }

    [RelayCommand]
    private void ShowColorLegend()
    {
        if (_activeDocument is null) return;
        var legend = new ColorLegendViewModel();
        legend.SetData(_activeDocument);
        ShowOwned(new ColorLegendWindow { DataContext = legend });
    }

    [RelayCommand]
    private void ShowProperties()
    {
        if (_activeDocument is null) return;
        _properties ??= new ObjectPropertiesViewModel { Id = "Properties", Title = "Properties", CanClose = true };
        _properties.SetDocument(_activeDocument);
        _factory.ShowPropertiesTool(_properties);
    }

    [RelayCommand]
    private void CycleViewMode()
    {
        DesignViewMode next = (_activeDocument?.ViewMode ?? DesignViewMode.DesignView) switch
        {
            DesignViewMode.DesignView => DesignViewMode.DiagnosticView,
            DesignViewMode.DiagnosticView => DesignViewMode.TestView,
            _ => DesignViewMode.DesignView,
        };
        _activeDocument?.SetViewMode(next);
    }

    [RelayCommand]
    private void ShowDesignView() => _activeDocument?.SetViewMode(DesignViewMode.DesignView);

    [RelayCommand]
    private void ShowDiagnosticView() => _activeDocument?.SetViewMode(DesignViewMode.DiagnosticView);

    [RelayCommand]
    private void ShowTestView() => _activeDocument?.SetViewMode(DesignViewMode.TestView);

    [RelayCommand]
    private void ToggleRedlines() => ShowRedlines(null);

    [RelayCommand]
    private void ToggleRedlinesForSelected() => ShowRedlines(_activeDocument?.SelectedNodes.FirstOrDefault()?.Tag);

    private void ShowRedlines(object? selectedObject)
    {
        if (_activeDocument?.RedLines is null) return;
        var redlines = new RedlineListViewModel();
        redlines.SetData(_activeDocument, selectedObject);
        ShowOwned(new RedlineListWindow(redlines));
    }
    #endregion

    #region Help commands
    [RelayCommand]
    private async Task ShowHelp()
    {
        var box = MessageBoxManager.GetMessageBoxStandard("Help",
            $"{AppTitle} {AboutDesignViewer.AssemblyVersion}", ButtonEnum.Ok, Icon.Info);
        Window? window = GetMainWindow();
        if (window is not null)
            await box.ShowWindowDialogAsync(window);
        else
            await box.ShowAsync();
    }

    [RelayCommand]
    private async Task ShowAbout()
    {
        Window? window = GetMainWindow();
        if (window is not null)
            await new AboutWindow(_activeDocument?.Design, _licenseManager).ShowDialog(window);
    }
    #endregion

    private static void ShowOwned(Window window)
    {
        Window? owner = GetMainWindow();
        if (owner is not null)
            window.Show(owner);
        else
            window.Show();
    }
}
