using System.Collections.Generic;

namespace EVRALIX.Controls;

/// <summary>
/// Cells of a tree grid node by index. Reading an index past the end adds empty cells up to it,
/// so a node can be filled and shown for any column without sizing it first.
/// </summary>
public class TreeGridCellCollection
{
    private readonly List<TreeGridCell> _cells = new();

    public TreeGridCell this[int index]
    {
        get
        {
            while (_cells.Count <= index)
                _cells.Add(new TreeGridCell());
            return _cells[index];
        }
    }
}
