/*
 * Groups table cells into one merged block and tracks the smallest and largest row index and
 * column position among them. Cells enter through Add or AddRange, which skip duplicates and widen
 * the bounds one cell at a time. AddRange then sorts the list by column position, so the indexers
 * and enumeration see that order. A lone Add keeps insertion order.
 */
namespace EVRALIX.TXTextControl;

using System.Collections;
using System.Collections.Generic;

public class MergedCellCollection : IEnumerable<TableCell>
{
    private readonly List<TableCell> cells = new List<TableCell>();

    public int Count => cells.Count;

    /// <summary>
    /// All four bounds stay -1 until the first cell is added, and the column bounds hold
    /// ParentColumn.Position values.
    /// </summary>
    public int FirstRowIndex { get; internal set; } = -1;
    public int LastRowIndex { get; internal set; } = -1;

    public int FirstColumnIndex { get; internal set; } = -1;
    public int LastColumnIndex { get; internal set; } = -1;

    internal MergedCellCollection() { }

    public IEnumerator<TableCell> GetEnumerator() => cells.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => cells.GetEnumerator();

    public void Add(TableCell cell)
    {
        if (!cells.Contains(cell))
        {
            cells.Add(cell);
            UpdateBounds(cell);
        }
    }

    /// <summary>
    /// Only ever widens the bounds. Example: adding a cell at row 3, position 2 and then one at row
    /// 5, position 0 gives rows 3 to 5 and columns 0 to 2.
    /// </summary>
    private void UpdateBounds(TableCell cell)
    {
        var rowIndex = cell.ParentRow.Index;
        var columnPosition = cell.ParentColumn.Position;

        if (FirstRowIndex == -1 || rowIndex < FirstRowIndex)
        {
            FirstRowIndex = rowIndex;
        }
        if (LastRowIndex == -1 || rowIndex > LastRowIndex)
        {
            LastRowIndex = rowIndex;
        }

        if (FirstColumnIndex == -1 || columnPosition < FirstColumnIndex)
        {
            FirstColumnIndex = columnPosition;
        }
        if (LastColumnIndex == -1 || columnPosition > LastColumnIndex)
        {
            LastColumnIndex = columnPosition;
        }
    }

    public TableCell this[int index] => cells[index];

    public TableCell GetItem(int index) => cells[index];

    public void AddRange(IEnumerable<TableCell> cells)
    {
        foreach (var cell in cells)
        {
            if (!this.cells.Contains(cell))
            {
                Add(cell);
            }
        }
        // List.Sort is not stable, so cells from different rows with the same column position may
        // end up in any relative order.
        this.cells.Sort((c1, c2) => c1.ParentColumn.Position.CompareTo(c2.ParentColumn.Position));
    }

    public void Add(TableRow row) => AddRange(row.Cells);

    public void Clear() => cells.Clear();
    
    public bool Contains(TableCell cell) => cells.Contains(cell);

    public void Remove(TableCell cell) => cells.Remove(cell);

    /// <summary>
    /// Removes the last cell in the current list order, which after AddRange is one with the
    /// highest column position. An empty list is left as it is.
    /// </summary>
    public void Remove()
    {
        if (cells.Count > 0)
        {
            cells.RemoveAt(cells.Count - 1);
        }
    }
}
