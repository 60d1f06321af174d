namespace EVRALIX.Controls;

/// <summary>
/// Records, for a column added to an AvaloniaTreeGridView, its position in the grid, the node cell
/// it shows and its kind.
/// </summary>
public sealed class TreeGridColumnInfo(int dataGridColumnIndex, int cellIndex, TreeGridColumnType columnType)
{
    public int DataGridColumnIndex { get; } = dataGridColumnIndex;
    public int CellIndex { get; } = cellIndex;
    public TreeGridColumnType ColumnType { get; } = columnType;
}
