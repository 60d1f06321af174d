/*
 * A user control that shows two lists of NodeLayoutItem, one selected and one not selected, and
 * lets the user move items between them or reorder the selected ones. SetItems stores the caller's
 * two collections. Each button handler changes those collections in place, calls RefreshLists to
 * rebuild the two displayed collections from scratch, and then raises SelectionChanged. The
 * transfer handlers do nothing until SetItems has supplied both collections; move up and move down
 * need only the selected one.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using EVRALIX.Controls.DiagnosticFlow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DesignViewer.Views;

public partial class NodeLayoutItemSelectorControl : UserControl
{
    /// <summary>
    /// These are the caller's collections, held by reference. They stay null until SetItems runs,
    /// and the handlers return early while they are null.
    /// </summary>
    private NodeLayoutItemCollection? _selected;
    private NodeLayoutItemsNotSelected? _notSelected;

    /// <summary>
    /// Raised after each completed move, so a listener can read the updated caller collections.
    /// </summary>
    public event EventHandler? SelectionChanged;

    /// <summary>
    /// These are display copies that RefreshLists refills. Editing them does not change the
    /// caller's collections.
    /// </summary>
    public ObservableCollection<NodeLayoutItem> SelectedItems { get; } = new();
    public ObservableCollection<NodeLayoutItem> NotSelectedItems { get; } = new();

    public NodeLayoutItemSelectorControl()
    {
        InitializeComponent();
        ListBox_Selected.ItemsSource = SelectedItems;
        ListBox_NotSelected.ItemsSource = NotSelectedItems;
    }

    public void SetItems(NodeLayoutItemCollection selected, NodeLayoutItemsNotSelected notSelected)
    {
        _selected = selected;
        _notSelected = notSelected;
        RefreshLists();
    }

    private void RefreshLists()
    {
        // Both lists are cleared even when a caller collection is null, so a missing collection
        // shows as empty.
        SelectedItems.Clear();
        NotSelectedItems.Clear();

        if (_selected != null)
        {
            // Sorting runs on the caller's collection itself, not on a copy, so it reorders the
            // caller's data too.
            _selected.SortByIndex();
            foreach (var item in _selected)
                SelectedItems.Add(item);
        }
        if (_notSelected != null)
        {
            _notSelected.SortAlphabetically();
            foreach (var item in _notSelected)
                NotSelectedItems.Add(item);
        }
    }

    private void Button_MoveRight_Click(object? sender, RoutedEventArgs e)
    {
        if (_selected == null || _notSelected == null) return;
        // Only the item highlighted in the selected list moves. With no highlight, nothing changes
        // and no event is raised.
        var item = ListBox_Selected.SelectedItem as NodeLayoutItem;
        if (item == null) return;

        _selected.RemoveByIndex(item);
        _notSelected.Add(item);
        _selected.NormalizeIndexes();
        RefreshLists();
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    private void Button_MoveLeft_Click(object? sender, RoutedEventArgs e)
    {
        if (_selected == null || _notSelected == null) return;
        var item = ListBox_NotSelected.SelectedItem as NodeLayoutItem;
        if (item == null) return;

        _notSelected.Remove(item);
        // NextIndex is read from the selected collection before the item is added, and
        // NormalizeIndexes runs afterwards.
        item.Index = _selected.NextIndex;
        _selected.AddByIndex(item);
        _selected.NormalizeIndexes();
        RefreshLists();
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    private void Button_MoveAllRight_Click(object? sender, RoutedEventArgs e)
    {
        if (_selected == null || _notSelected == null) return;

        var items = new List<NodeLayoutItem>(_selected);
        foreach (var item in items)
            _notSelected.Add(item);
        // The inner list is cleared directly once every item has been added to the other side.
        // This handler does not call NormalizeIndexes.
        _selected._list.Clear();
        RefreshLists();
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    private void Button_MoveAllLeft_Click(object? sender, RoutedEventArgs e)
    {
        if (_selected == null || _notSelected == null) return;

        var items = new List<NodeLayoutItem>(_notSelected);
        foreach (var item in items)
        {
            // NextIndex is read again on each pass, after the previous AddByIndex, so each item
            // gets its own value.
            item.Index = _selected.NextIndex;
            _selected.AddByIndex(item);
        }
        _notSelected._list.Clear();
        _selected.NormalizeIndexes();
        RefreshLists();
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    private void Button_MoveUp_Click(object? sender, RoutedEventArgs e)
    {
        if (_selected == null) return;
        var item = ListBox_Selected.SelectedItem as NodeLayoutItem;
        if (item == null) return;

        _selected.MoveItemUp(item);
        RefreshLists();
        // RefreshLists cleared the list box and so dropped its selection. Reselecting the moved
        // item lets repeated clicks keep moving it.
        ListBox_Selected.SelectedItem = item;
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    private void Button_MoveDown_Click(object? sender, RoutedEventArgs e)
    {
        if (_selected == null) return;
        var item = ListBox_Selected.SelectedItem as NodeLayoutItem;
        if (item == null) return;

        _selected.MoveItemDown(item);
        RefreshLists();
        ListBox_Selected.SelectedItem = item;
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }
}
