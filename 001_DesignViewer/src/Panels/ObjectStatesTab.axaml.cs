/*
 * Code-behind for a tab that edits object states. The constructor wires a grid edit handler, a
 * list selection handler and two button handlers. Each handler reads the ObjectStatesTabViewModel
 * from DataContext and does nothing if it is missing. Committed name edits, the Remove button's
 * enabled state, and the functions to add or remove are all passed to that view model, which makes
 * the actual changes.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using CommunityToolkit.Mvvm.Input;
using DesignViewer.ViewModels;
using EVRALIX.Collections;
using EVRALIX.Project.Design;
using System.Collections.Generic;

namespace DesignViewer.Panels;

public partial class ObjectStatesTab : UserControl
{
	public ObjectStatesTab()
	{
		InitializeComponent();
		ObjectStatesGrid.CellEditEnding += OnCellEditEnding;
		ActiveFunctionsList.SelectionChanged += OnActiveFunctionsSelectionChanged;
		AddButton.Click += OnAddButtonClick;
		RemoveButton.Click += OnRemoveButtonClick;
	}

	private void OnCellEditEnding(object? sender, global::Avalonia.Controls.DataGridCellEditEndingEventArgs e)
	{
		// Cancelled edits are ignored, so only committed text reaches OnNameEdited.
		if (e.EditAction != global::Avalonia.Controls.DataGridEditAction.Commit)
			return;

		var vm = DataContext as ObjectStatesTabViewModel;
		if (vm == null)
			return;

		var row = e.Row.DataContext as ObjectStateRowViewModel;
		if (row == null)
			return;

		// Get the new name text from the editing TextBox
		var editBox = e.EditingElement as global::Avalonia.Controls.TextBox;
		if (editBox != null)
		{
			// A null Text becomes an empty string, so OnNameEdited never receives null.
			string newName = editBox.Text ?? string.Empty;
			vm.OnNameEdited(row, newName);
		}
	}

	private void OnActiveFunctionsSelectionChanged(object? sender, global::Avalonia.Controls.SelectionChangedEventArgs e)
	{
		var vm = DataContext as ObjectStatesTabViewModel;
		if (vm != null)
		{
			// Remove is enabled only when at least one function is selected and the view model is
			// editable; for example, two selected items with IsEditable false leave it disabled.
			vm.RemoveEnabled = ActiveFunctionsList.SelectedItems.Count > 0 && vm.IsEditable;
		}
	}

	private async void OnAddButtonClick(object? sender, RoutedEventArgs e)
	{
		var vm = DataContext as ObjectStatesTabViewModel;
		if (vm == null)
			return;

		// Adding needs a selected state plus the item and design that the dialog is populated
		// with.
		if (vm.SelectedRow == null || vm.ItemObject == null || vm.Design == null)
			return;

		var stateObj = vm.SelectedRow.ObjectState;

		// Get effective function IDs for the currently selected state
		bool bUsingParent;
		var effectiveFunctionIDs = vm.GetEffectiveFunctionIDs(stateObj, out bUsingParent);

		// Open the add function dialog
		var dialog = new AddFunctionToStateDialog();
		// The dialog receives the effective function IDs for the selected state, taken from the
		// view model.
		dialog.Populate(stateObj, vm.ItemObject, vm.Design, effectiveFunctionIDs);

		// Find parent window for modal
		var parentWindow = (global::Avalonia.Application.Current?.ApplicationLifetime
			as global::Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)?.MainWindow;

		// The dialog is shown modally over the desktop main window; without one it falls back to
		// this control's window, or to a new window.
		if (parentWindow != null)
			await dialog.ShowDialog(parentWindow);
		else
			await dialog.ShowDialog(this.VisualRoot as Window ?? new Window());

		// Nothing changes if the dialog was cancelled or no function was chosen.
		if (dialog.Confirmed && dialog.SelectedFunctionIDs.Count > 0)
		{
			vm.OnAddFunctionsConfirmed(dialog.SelectedFunctionIDs);
		}
	}

	private void OnRemoveButtonClick(object? sender, RoutedEventArgs e)
	{
		var vm = DataContext as ObjectStatesTabViewModel;
		if (vm == null)
			return;

		// Gather selected active functions
		var selectedFunctions = new System.Collections.Generic.List<ActiveFunctionViewModel>();
		foreach (var item in ActiveFunctionsList.SelectedItems)
		{
			// Only ActiveFunctionViewModel items are collected; other selected items are skipped,
			// and an empty result makes no call.
			if (item is ActiveFunctionViewModel fn)
				selectedFunctions.Add(fn);
		}

		if (selectedFunctions.Count > 0)
		{
			vm.RemoveSelectedFunctions(selectedFunctions);
		}
	}
}
