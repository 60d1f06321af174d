using System;
using System.Collections.Generic;
using System.Linq;
using Dock.Model.Controls;
using Dock.Model.Core;
using Dock.Model.Mvvm;
using Dock.Model.Mvvm.Controls;
using Dock.Model.Mvvm.Core;

namespace DesignViewer.ViewModels;

/// <summary>
/// A workspace dock factory which produces the layout root dock, the main layout and the document dock, and creates the properties tool dock on demand.
/// </summary>
public class EdvDockFactory : Factory
{
    #region Fields
    private IRootDock? _rootDock;
    private IDocumentDock? _documentDock;
    private ProportionalDock? _mainLayout;
    private IToolDock? _rightToolDock;
    #endregion

    #region Properties

    /// <summary>
    /// Gets the document dock instance.
    /// </summary>
    public IDocumentDock? DocumentDock => _documentDock;

    /// <summary>
    /// Gets the properties tool dock instance.
    /// </summary>
    public IToolDock? RightToolDock => _rightToolDock;

    #endregion

    #region Default Factory Methods Override

    /// <inheritdoc/>
    public override IDocumentDock CreateDocumentDock()
    {
        return new EdvDocumentDock();
    }

    /// <inheritdoc/>
    public override IRootDock CreateLayout()
    {
        // Kept in _documentDock below. AddDesignDocument does nothing until CreateLayout has run.
        var documentDock = new EdvDocumentDock
        {
                Id = "DocumentDock",
                Title = "Documents",
                IsCollapsable = false,
                CanCreateDocument = false,
                EnableWindowDrag = true,
        };

        var mainLayout = new ProportionalDock()
        {
            Id = "MainLayout",
            Orientation = Orientation.Horizontal,
            VisibleDockables = CreateList<IDockable>
            (
                documentDock
            )
        };

        // The Id "Home" matches the ContextLocator key set in InitLayout.
        var homeWorkspace = new HomeViewModel
        {
            Id = "Home",
            Title = "Home",
            ActiveDockable = mainLayout,
            VisibleDockables = CreateList<IDockable>
            (
                mainLayout
            )
        };

        var rootDock = CreateRootDock();

        rootDock.IsCollapsable = false;
        rootDock.ActiveDockable = homeWorkspace;
        rootDock.DefaultDockable = homeWorkspace;
        rootDock.VisibleDockables = CreateList<IDockable>(homeWorkspace);
        rootDock.LeftPinnedDockables = CreateList<IDockable>();
        rootDock.RightPinnedDockables = CreateList<IDockable>();
        rootDock.TopPinnedDockables = CreateList<IDockable>();
        rootDock.BottomPinnedDockables = CreateList<IDockable>();

        // These fields are assigned only here. ShowPropertiesTool and AddDesignDocument return
        // early until they are set.
        _documentDock = documentDock;
        _mainLayout = mainLayout;
        _rootDock = rootDock;

        return rootDock;
    }

    public override IDockWindow? CreateWindowFrom(IDockable dockable)
    {
        var hostWindow = base.CreateWindowFrom(dockable);
        if (hostWindow is not null)
        {
            // Every window created from a dockable gets this same title.
            hostWindow.Title = "eXpress Design Viewer";
        }
        return hostWindow;
    }

    /// <inheritdoc/>
    public override void InitLayout(IDockable layout)
    {
        // Set the context locator so DataTemplateExtension can find our ViewModels.
        // Home returns the layout being initialized.
        ContextLocator = new Dictionary<string, Func<object?>>
        {
            ["Home"] = () => layout
        };

        // The lambdas read the fields when called, so "Root" and "Documents" resolve to null
        // before CreateLayout runs.
        DockableLocator = new Dictionary<string, Func<IDockable?>>()
        {
            ["Root"] = () => _rootDock,
            ["Documents"] = () => _documentDock,
        };

        HostWindowLocator = new Dictionary<string, Func<IHostWindow?>>
        {
            [nameof(IDockWindow)] = () =>
            {
                // Each call creates a new host window. DockSettings.UseManagedWindows is read at
                // call time, not when the locator is built.
                IHostWindow hostWindow = Dock.Settings.DockSettings.UseManagedWindows
                    ? new Dock.Avalonia.Controls.ManagedHostWindow()
                    : new Dock.Avalonia.Controls.HostWindow();
                return hostWindow;
            }
        };

        base.InitLayout(layout);
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Adds the specified design document to the document dock and ensures it becomes the active dockable and focused within the document dock.
    /// </summary>
    /// <remarks>If the document dock is not initialized, this method does nothing. The method ensures that the newly added document is not only added but
    /// also activated, so it is visible to the user immediately after invocation.</remarks>
    /// <param name="document">The design document to add to the document dock. Cannot be null.</param>
    public void AddDesignDocument(DesignDocumentViewModel document)
    {
        if (_documentDock == null) return;

        AddDockable(_documentDock, document);
        SetActiveDockable(document);
        SetFocusedDockable(_documentDock, document);
    }

    /// <summary>
    /// Displays the specified properties tool in the application's properties tool dock, making it visible and focused.
    /// </summary>
    /// <remarks>If the properties tool dock is already initialized, the tool is set as the active and focused dockable within that dock. 
    /// If the properties tool dock does not exist, it is created and the tool is added to it.</remarks>
    /// <param name="tool">The tool to be shown in the properties tool dock. Must not be null.</param>
    public void ShowPropertiesTool(ObjectPropertiesViewModel tool)
    {
        // Needs the main layout from CreateLayout; otherwise this does nothing.
        if (_mainLayout == null) return;

        // Check if tool dock already exists
        if (_rightToolDock != null)
        {
            // Tool dock exists, just make the tool active
            SetActiveDockable(tool);
            // The tool is not added in this branch, so only a tool already in the dock is
            // activated.
            SetFocusedDockable(_rightToolDock, tool);
            return;
        }

        // Create tool dock on demand
        var rightToolDock = CreateToolDock();

        rightToolDock.Id = "RightToolDock";
        rightToolDock.Title = "Properties";
        rightToolDock.Alignment = Alignment.Bottom;
        rightToolDock.GripMode = GripMode.Visible;
        // The main layout is horizontal, so this dock takes about 30% of it next to the document
        // dock.
        rightToolDock.Proportion = 0.30;
        rightToolDock.IsCollapsable = true;
        rightToolDock.CanClose = true;
        rightToolDock.CanFloat = true;
        rightToolDock.CanPin = true;

        rightToolDock.VisibleDockables = CreateList<IDockable>();
        // Set before the tool is in VisibleDockables; the AddDockable call below adds it.
        rightToolDock.ActiveDockable = tool;

        // Create splitter
        var splitter = CreateProportionalDockSplitter();

        // Add to layout
        AddDockable(_mainLayout, splitter);
        // The splitter is added just before the tool dock. RemovePropertiesTool relies on this
        // order when it removes the item at index - 1.
        AddDockable(_mainLayout, rightToolDock);

        // Add tool to dock
        AddDockable(rightToolDock, tool);

        _rightToolDock = rightToolDock;

        // Make tool active
        SetActiveDockable(tool);
        SetFocusedDockable(rightToolDock, tool);
    }

    /// <inheritdoc/>
    public override void OnDockableRemoved(IDockable dockable)
    {
        // Clear references when tool dock is removed
        base.OnDockableRemoved(dockable);

        // Removing the tool itself also clears the reference, so the next ShowPropertiesTool
        // builds a new dock.
        if (dockable == _rightToolDock || dockable is ObjectPropertiesViewModel)
        {
            _rightToolDock = null;
        }
    }

    /// <summary>
    /// Removes the properties tool dock and its splitter from the main layout and clears its reference.
    /// </summary>
    /// <remarks>If no properties tool dock exists, this method does nothing.</remarks>
    public void RemovePropertiesTool()
    {
        if (_rightToolDock == null || _mainLayout?.VisibleDockables == null)
            return;

        // Remove tool dock and the splitter before it
        int index = _mainLayout.VisibleDockables.ToList().IndexOf(_rightToolDock);
        // The dock is removed first, which leaves the splitter's index unchanged. For [documents,
        // splitter, tool], the tool at 2 goes, then the splitter at 1.
        if (index >= 0)
        {
            _mainLayout.VisibleDockables.RemoveAt(index);
            // A dock at index 0 has no splitter before it.
            if (index > 0)
            {
                _mainLayout.VisibleDockables.RemoveAt(index - 1);
            }
        }

        // Cleared even when the dock was not found in the layout.
        _rightToolDock = null;
    }
    #endregion
}

/// <summary>
/// CreateDocumentDock also returns this type, so every document dock the factory makes has creation
/// turned off.
/// </summary>
public class EdvDocumentDock : DocumentDock
{
    public EdvDocumentDock()
    {
        // Disable built-in document creation
        CanCreateDocument = false;
    }
}
