/*
 * Code-behind that forwards the selected node from either of two tree views to its view model, and
 * hands its ports grid to that view model once the control has loaded with a view model as its
 * data context.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using DesignViewer.ViewModels;
using static DesignViewer.ViewModels.ObjectPanelViewModel;

namespace DesignViewer.DesignProperties
{
  public partial class ObjectPanel : UserControl
  {
    /// <summary>
    /// Stays false if the data context was not an ObjectPanelViewModel at load, so a later load
    /// tries again.
    /// </summary>
    private bool _portsGridInitialized;

    public ObjectPanel()
    {
      InitializeComponent();
    }

    protected override void OnLoaded(Avalonia.Interactivity.RoutedEventArgs e)
    {
      base.OnLoaded(e);

      // Attach TreeView selection handlers to the view model.
      if (FunctionsTreeView != null)
      {
        FunctionsTreeView.SelectionChanged += OnFailureItemTreeSelectionChanged;
      }

      if (FailureModesTreeView != null)
      {
        FailureModesTreeView.SelectionChanged += OnFailureItemTreeSelectionChanged;
      }

      if (!_portsGridInitialized)
      {
        if (DataContext is global::DesignViewer.ViewModels.ObjectPanelViewModel vm)
        {
          vm.SetPortsGrid(PortsTreeGrid);
          _portsGridInitialized = true;
        }
      }
    }

    private void OnFailureItemTreeSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
      if (DataContext is ObjectPanelViewModel vm && sender is TreeView tree)
      {
        // Clearing the selection, or selecting an item that is not a failure-item node, yields
        // null, which is still passed on.
        var selectedNode = tree.SelectedItem as ObjectPanelViewModel.FailureItemTreeNodeViewModel;
        vm.OnFailureItemSelected(selectedNode);
      }
    }
  }
}
