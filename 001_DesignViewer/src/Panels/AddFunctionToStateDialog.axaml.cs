/*
 * Shows the functions of an item that are not already effective for a state, and lets the user
 * filter them, select them and confirm the choice. Call Populate before showing the dialog: it
 * fills _allItems, and the filter handler rebuilds the visible list from that set. The OK button
 * copies the selected entries' IDs into SelectedFunctionIDs and sets Confirmed before the dialog
 * closes, so the caller reads both after it closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Interactivity;
using EVRALIX.Collections;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Utility;

namespace DesignViewer.Panels;

public partial class AddFunctionToStateDialog : Window
{
    public bool Confirmed { get; private set; }
    public SortedIntList SelectedFunctionIDs { get; private set; } = new SortedIntList();

    /// <summary>
    /// Full candidate set, kept apart from the ListBox source so that each filter change can
    /// rebuild its subset from every candidate.
    /// </summary>
    private readonly List<AvailableFunctionItem> _allItems = new();
    /// <summary>
    /// Tells whether the next click selects all or clears. It starts true, so the first click
    /// selects everything.
    /// </summary>
    private bool _selectAllShown = true;

    public AddFunctionToStateDialog()
    {
        InitializeComponent();
        FilterTextBox.TextChanged += OnFilterTextChanged;
        SelectAllButton.Click += OnSelectAllClick;
        OkButton.Click += OnOkClick;
        CancelButton.Click += OnCancelClick;
    }

    public void Populate(ObjectState state, IItemObject itemObject, ProjectData design, SortedIntList effectiveFunctionIDs)
    {
        _allItems.Clear();

        // An Item supplies its own functions. An ItemObject supplies its parent item's functions,
        // limited to those in the object's FunctionIDs.
        var item = itemObject as Item;
        var parentItem = itemObject as ItemObject;
        if (parentItem != null)
            item = parentItem.ParentItem;

        if (item != null)
        {
            // Build sorted list of functions that are NOT already in the effective function IDs
            var functions = new List<Function>();
            foreach (var func in item.Functions)
            {
                // Skip functions already in the effective function list
                if (effectiveFunctionIDs.Contains(func.ID))
                    continue;

                // For an item object, only include functions assigned to that object
                if (parentItem != null && !parentItem.FunctionIDs.Contains(func.ID))
                    continue;
                functions.Add(func);
            }

            // Sorting happens once here, so every filtered subset keeps the same name order.
            functions.Sort((a, b) => StringUtil.PartialCompare(a.Name, b.Name));

            foreach (var f in functions)
                _allItems.Add(new AvailableFunctionItem(f));
        }

        // The copy lets the filter handler swap the list source without ever changing _allItems.
        FunctionsList.ItemsSource = new ObservableCollection<AvailableFunctionItem>(_allItems);
    }

    private void OnFilterTextChanged(object? sender, TextChangedEventArgs e)
    {
        // An empty or whitespace-only filter shows every item. Otherwise the match is a
        // case-insensitive substring, so "pow" matches "Power".
        string filter = FilterTextBox.Text?.Trim() ?? string.Empty;
        var filtered = new ObservableCollection<AvailableFunctionItem>();

        foreach (var item in _allItems)
        {
            if (string.IsNullOrEmpty(filter) ||
                item.Name.Contains(filter, StringComparison.OrdinalIgnoreCase))
            {
                filtered.Add(item);
            }
        }

        FunctionsList.ItemsSource = filtered;
    }

    private void OnSelectAllClick(object? sender, RoutedEventArgs e)
    {
        if (_selectAllShown)
            FunctionsList.SelectAll();
        else
            FunctionsList.UnselectAll();
        _selectAllShown = !_selectAllShown;
        // After the toggle, the icon shows what the next click will do.
        SelectAllIcon.Path = _selectAllShown
            ? "avares://DesignViewer/SvgImages/SelectAll.svg"
            : "avares://DesignViewer/SvgImages/SelectNone.svg";
    }

    private void OnOkClick(object? sender, RoutedEventArgs e)
    {
        SelectedFunctionIDs = new SortedIntList();
        // IDs come from the ListBox's current selection, and only AvailableFunctionItem entries
        // add one.
        var items = FunctionsList.SelectedItems;
        if (items != null)
        {
            foreach (var selected in items)
            {
                if (selected is AvailableFunctionItem fnItem)
                    SelectedFunctionIDs.Add(fnItem.Function.ID);
            }
        }

        Confirmed = true;
        Close();
    }

    private void OnCancelClick(object? sender, RoutedEventArgs e)
    {
        // Closing the window any other way also leaves Confirmed false, since it is false by
        // default.
        Confirmed = false;
        Close();
    }
}
