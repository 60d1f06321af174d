using System;

namespace EVRALIX.Controls;

/// <summary>
/// Names the node that was expanded, collapsed or made current.
/// </summary>
public class TreeGridNodeEventArgs(AvaloniaTreeGridNode node) : EventArgs
{
    public AvaloniaTreeGridNode Node { get; } = node;
}
