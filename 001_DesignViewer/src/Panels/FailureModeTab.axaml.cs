/*
 * Passes user edits from the tab to its FailureModesTabViewModel: checkbox toggles on function
 * nodes that aren't ports, and committed grid text as a name or a percentage. Each handler looks
 * up the view model from DataContext when the event fires and ignores the event if any expected
 * type is absent.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using DesignViewer.ViewModels;

namespace DesignViewer.Panels;

public partial class FailureModeTab : UserControl
{
    public FailureModeTab()
    {
        InitializeComponent();
        // Registering on the control with bubbling lets one handler catch checkboxes from any
        // child, including generated items.
        AddHandler(CheckBox.IsCheckedChangedEvent, OnFunctionCheckBoxChanged, RoutingStrategies.Bubble);
        FailureModesGrid.CellEditEnding += OnCellEditEnding;
    }

    private void OnFunctionCheckBoxChanged(object? sender, RoutedEventArgs e)
    {
        if (e.Source is not CheckBox checkBox) return;

        var vm = DataContext as FailureModesTabViewModel;
        if (vm == null) return;

        var node = checkBox.DataContext as AffectedFunctionNodeViewModel;
        if (node == null || node.IsPort) return;

        vm.OnFunctionToggled(node);
    }

    private void OnCellEditEnding(object? sender, DataGridCellEditEndingEventArgs e)
    {
        // Cancelled edits are skipped, so the view model receives only committed text.
        if (e.EditAction == DataGridEditAction.Cancel) return;

        var vm = DataContext as FailureModesTabViewModel;
        if (vm == null) return;

        var row = e.Row.DataContext as FailureModeRowViewModel;
        if (row == null) return;

        var textBox = e.EditingElement as TextBox;
        if (textBox == null) return;

        var editedValue = textBox.Text ?? string.Empty;

        // The column is chosen by its display position, so reordering columns changes which method
        // gets the text.
        if (e.Column.DisplayIndex == 0)
        {
            vm.OnFailureModeNameEdited(row, editedValue);
        }
        else if (e.Column.DisplayIndex == 1)
        {
            vm.OnFailureModePercentageEdited(row, editedValue);
        }
    }
}
