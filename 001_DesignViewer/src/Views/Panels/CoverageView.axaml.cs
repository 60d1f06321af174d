/*
 * Code-behind for the coverage panel. It expands the whole test tree when the Classification tab
 * becomes active. It also expands it again after coverage nodes change while that tab is active.
 * The tab is looked up once, when a TestDetailsPanelViewModel arrives as data context, so no
 * expansion happens if no tab with that header exists then.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using DesignViewer.ViewModels;
using System;
using System.Linq;

namespace DesignViewer.Views.Panels;

public partial class CoverageView : UserControl
{
    public CoverageView()
    {
        InitializeComponent();
        // The handlers can only be wired once the view model is known, so this waits for the data
        // context.
        DataContextChanged += CoverageView_DataContextChanged;
    }

    private void CoverageView_DataContextChanged(object? sender, EventArgs e)
    {
        if (DataContext is TestDetailsPanelViewModel vm)
        {
            // The header text must match exactly for the tab to be found.
            var classificationTab = vm.ContentTabs.FirstOrDefault(t => t.Header == "Classification");

            if (classificationTab != null)
            {
                // Reacts only to IsActive changes, and only when the tab turns active.
                classificationTab.PropertyChanged += (s, args) =>
                {
                    if (args.PropertyName == nameof(TabViewModel.IsActive))
                    {
                        if (classificationTab.IsActive)
                        {
                            TestTreeView.ExpandAllChildren();
                        }
                    }
                };
            }

           // Fires for every change to the coverage list, including each add during a rebuild.
           vm.TestCoverages.CollectionChanged += (s, args) =>
            {
                if (classificationTab?.IsActive == true)
                {
                    // Let the UI bind the new items first
                    Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                        TestTreeView.ExpandAllChildren());
                }
            };
        }
    }
}


/// <summary>
/// Sets IsExpanded on every TestTreesViewModel in a tree view and on all of its descendants, depth
/// first; items of other types are skipped.
/// </summary>
public static class TreeViewExpandHelper
{
    public static void ExpandAllChildren(this TreeView treeView)
    {
        foreach (var item in treeView.ItemsSource.OfType<TestTreesViewModel>())
        {
            item.IsExpanded = true;
            ExpandNode(item);
        }
    }

    private static void ExpandNode(TestTreesViewModel node)
    {
        foreach (var child in node.Children)
        {
            child.IsExpanded = true;
            ExpandNode(child);
        }
    }
}
