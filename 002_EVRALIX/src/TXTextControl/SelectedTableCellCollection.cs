/*
 * Keeps the selected table cells in the order they were added. Unlike the merged-cell list, it
 * neither skips duplicates nor sorts, so adding a row or column twice lists its cells twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.TXTextControl
{
    public class SelectedTableCellCollection : IEnumerable<TableCell>
    {
        private readonly List<TableCell> cells;

        public int Count => cells.Count;

        internal SelectedTableCellCollection()
        {
            cells = [];
        }

        public IEnumerator<TableCell> GetEnumerator()
            => cells.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
            => cells.GetEnumerator();

        public void Add(TableCell cell)
        {
            cells.Add(cell);
        }

        public TableCell this[int index] => cells[index];

        public TableCell GetItem(int index) => cells[index];

        public void AddRange(IEnumerable<TableCell> cells)
        {
            foreach (var cell in cells)
            {
                Add(cell);
            }
        }

        public void Add(TableRow row)
        {
            AddRange(row.Cells);
        }

        public void Add(TableColumn column)
        {
            // Walks every row of the column's table and takes the cell at the column's position,
            // giving one cell per row in Rows order.
            foreach (var row in column.ParentTable.Rows)
            {
                Add(row.Cells[column.Position]);
            }
        }

        public void Clear()
        {
            cells.Clear();
        }

        public bool Contains(TableCell cell)
        {
            return cells.Contains(cell);
        }

        public void Remove(TableCell cell)
        {
            cells.Remove(cell);
        }

        /// <summary>
        /// Drops the last appended cell. An empty list is left as it is.
        /// </summary>
        public void Remove()
        {
            if (cells.Count > 0)
            {
                cells.RemoveAt(cells.Count - 1);
            }
        }
    }
}
