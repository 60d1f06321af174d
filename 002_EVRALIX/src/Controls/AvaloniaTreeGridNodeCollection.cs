using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EVRALIX.Controls;

/// <summary>
/// Child nodes of a tree grid node. Adding, removing and sorting keep the owning view's rows in
/// step, and set each child's parent.
/// </summary>
public class AvaloniaTreeGridNodeCollection : Collection<AvaloniaTreeGridNode>
{
    private readonly AvaloniaTreeGridNode _owner;

    public AvaloniaTreeGridNodeCollection(AvaloniaTreeGridNode owner)
    {
        _owner = owner;
    }

    protected override void InsertItem(int index, AvaloniaTreeGridNode item)
    {
        ArgumentNullException.ThrowIfNull(item);
        item.Parent?.Nodes.Remove(item);
        base.InsertItem(index, item);
        item.Attach(_owner);
        _owner.Grid?.OnNodeAdded(_owner, item);
    }

    protected override void RemoveItem(int index)
    {
        var item = this[index];
        _owner.Grid?.OnNodeRemoved(_owner, item);
        base.RemoveItem(index);
        item.Attach(null);
    }

    protected override void SetItem(int index, AvaloniaTreeGridNode item)
    {
        RemoveItem(index);
        InsertItem(index, item);
    }

    protected override void ClearItems()
    {
        for (int i = Count - 1; i >= 0; i--)
            RemoveItem(i);
    }

    /// <summary>
    /// Sorts these nodes (not their children) and shows the new order.
    /// </summary>
    public void Sort(Comparison<AvaloniaTreeGridNode> comparison)
    {
        ((List<AvaloniaTreeGridNode>)Items).Sort(comparison);
        _owner.Grid?.OnNodesReordered();
    }
}
