/*
 * Keeps an ordered list of table rows for one parent table and stamps that table onto every row
 * added through its Add methods. The range and count helpers both go through the single-row Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EVRALIX.TXTextControl
{
    public class TableRowCollection : System.Collections.Generic.IEnumerable<TableRow>
    {
        private readonly System.Collections.Generic.List<TableRow> rows;

        /// <summary>
        /// Changing this later leaves rows already added pointing at the earlier table.
        /// </summary>
        public Table ParentTable { get; internal set; }
        public int Count => this.rows.Count;

        internal TableRowCollection(Table parentTable)
        {
            this.rows = new System.Collections.Generic.List<TableRow>();
            this.ParentTable = parentTable;
        }

        public IEnumerator<TableRow> GetEnumerator() => this.rows.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.rows.GetEnumerator();

        public void Add(TableRow row)
        {
            // The row's ParentTable is overwritten, so a row taken from another collection now
            // reports this collection's table.
            row.ParentTable = ParentTable;
            this.rows.Add(row);
        }
        public TableRow this[int index]
        {
            get { return this.rows[index]; }
        }

        public TableRow GetItem(int index)
        {
            return this.rows[index];
        }

        public void AddRange(System.Collections.Generic.IEnumerable<TableRow> rows)
        {
            foreach (var tableRow in rows)
            {
                Add(tableRow);
            }
        }
        /// <summary>
        /// A count of zero or less adds nothing; otherwise each new row is created for ParentTable.
        /// </summary>
        public void Add(int count)
        {
            for (var i = 0; i < count; i++)
            {
                Add(new TableRow(ParentTable));
            }
        }

        public void Clear()
        {
            this.rows.Clear();
        }

        public bool Contains(TableRow row)
        {
            return this.rows.Contains(row);
        }

        public void Remove(TableRow row)
        {
            // Only the first matching entry is removed; a row not in the list is ignored.
            this.rows.Remove(row);
        }

        public void Remove()
        {
            // This removes the last row, and an empty collection is left unchanged.
            if (this.rows.Count > 0)
                this.rows.RemoveAt(this.rows.Count - 1);
        }
    }
}
