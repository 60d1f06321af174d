using System;
using Avalonia.Controls;
using Avalonia.Input;
using DesignViewer.Shared;
using DesignViewer.ViewModels;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Project.Viewers;

namespace DesignViewer.Views;

public partial class DesignDocumentView : UserControl
{
    private void OnGridTreeNodeCheckBoxClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // The grid view's option tree: the document rebuilds its columns for the checked option.
        if (sender is CheckBox { DataContext: GridViewTreeNode node } && DataContext is DesignDocumentViewModel document)
        {
            document.OnGridTreeNodeChecked(node);
            return;
        }

        if (sender is not CheckBox checkBox ||
            checkBox.DataContext is not BoolDesignStatementEntry entry)
        {
            return;
        }

        var parentEntry = entry.Parent;
        if (parentEntry is not null)
        {
            var type = entry.GetType();
            // The entry's own runtime type selects which statement on the parent is set.
            var result = parentEntry.SetOrderDependentValue(type: type, value: entry.CurrentValue);
            if (result)
            {
                // Change notification is raised only when the parent reports that it accepted the
                // value.
                entry.OnValueChanged();
            }
        }
        else if (entry.ReferenceType is NamedType designUnit)
        {
            designUnit.AddOrRemove(entry: entry);
        }
        else if (entry.ReferenceType is SubjectType subject)
        {
            subject.AddOrRemove(entry: entry);
        }
        else
        {
            // A parentless entry must reference a design unit or a subject; any other reference
            // type is rejected.
            throw new System.Exception($"Invalid design document type {entry.ReferenceType}");
        }
    }

    public DesignDocumentView()
    {
        InitializeComponent();
        DesignCanvas.AssemblyOpenSelection += OnAssemblyOpenSelection;
    }

    /// <summary>
    /// The dock can show another document in this view, so the canvas (the document's zoom
    /// controller) and the grid of the grid view are handed to each document this view shows.
    /// </summary>
    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is DesignDocumentViewModel document)
        {
            document.AttachZoomController(DesignCanvas);
            document.AttachGridView(GridViewDataGrid);
        }
    }

    private void OnProjectTreeSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        (DataContext as DesignDocumentViewModel)?.SyncSelectedNodes(ProjectTree.SelectedItems);
    }

    /// <summary>
    /// A double click on an assembly in the drawing opens the assembly as a document of its own.
    /// </summary>
    private void OnAssemblyOpenSelection(object sender, AssemblyOpenSelectionArgs e)
    {
        // The hub is the main window's view model; a document floated into a window of its own
        // finds it through the application's main window.
        MainWindowViewModel? hub = TopLevel.GetTopLevel(this)?.DataContext as MainWindowViewModel
            ?? MainWindowViewModel.GetMainWindow()?.DataContext as MainWindowViewModel;
        if (DataContext is DesignDocumentViewModel document && hub is not null)
            hub.OpenAssembly(document, e.Assembly);
    }
}
