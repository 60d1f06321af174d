using System;

namespace EVRALIX.Controls;

/// <summary>
/// A cell value changed by the user: the node, the cell index and the values before and after.
/// </summary>
public class TreeGridCellValueChangedEventArgs(AvaloniaTreeGridNode node, int cellIndex, object? oldValue, object? newValue) : EventArgs
{
    public AvaloniaTreeGridNode Node { get; } = node;
    public int CellIndex { get; } = cellIndex;
    public object? OldValue { get; } = oldValue;
    public object? NewValue { get; } = newValue;
}
