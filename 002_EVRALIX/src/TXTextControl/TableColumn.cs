using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace EVRALIX.TXTextControl
{
 /// <summary>
 /// Represents a single column in a table. 
 /// </summary>
 public class TableColumn
 {
 // Returns the Position of the column
 [Browsable(false)]
 public int Position
 {
 get
 {
 // A detached column reports -1.
 if (ParentTable == null)
 {
 return -1;
 }
 // The position is 1-based and found by a linear scan, so it changes when earlier columns are
 // removed or inserted.
 for (int i = 0; i < ParentTable.Columns.Count; i++)
 {
 if (ReferenceEquals(ParentTable.Columns[i], this))
 {
 return i + 1; // 1-based position
 }
 }
 return -1;
 }
 }

 /// <summary>
 /// Gets the table to which the column belongs.
 /// </summary>
 public Table ParentTable { get; internal set;}
 [Browsable(false)]
 public TableCellFormat CellFormat { get; set; }=new TableCellFormat();
 /// <summary>
 /// The width is in twips, and cells read it through TableCell.Width.
 /// </summary>
 public int Width { get; set;} = 200;
 // Constructs a TableColumn object.
 internal TableColumn(Table table)
 {
 ParentTable = table;
 }
 /// <summary>
 /// Selects the column in the table.
 /// </summary>
 public void Select() => ParentTable?.Select(this);
 }

 public class TableColumnCollection : IEnumerable<TableColumn>
 {
 private readonly List<TableColumn> columns;

 public Table ParentTable { get; internal set; }

 public int Count => columns.Count;

 // Internal constructor.
 internal TableColumnCollection(Table parentTable)
 {
 columns = new List<TableColumn>();
 ParentTable = parentTable;
 }

 public IEnumerator<TableColumn> GetEnumerator()
 {
 return columns.GetEnumerator();
 }

 // Also provide the non-generic IEnumerable implementation (required by IEnumerable<T>)
 IEnumerator IEnumerable.GetEnumerator()
 {
 return ((IEnumerable)columns).GetEnumerator();
 }

 /// <summary>
 /// Adding a column re-parents it to this collection's table.
 /// </summary>
 public void Add(TableColumn column)
 {
 column.ParentTable = ParentTable;
 columns.Add(column);
 }

 public TableColumn this[int index] => columns[index];

 public TableColumn GetItem(int index)
 {
 return columns[index];
 }

 public void AddRange(IEnumerable<TableColumn> columns)
 {
 foreach (TableColumn column in columns)
 {
 Add(column);
 }
 }

 public void Add(int count)
 {
 for (int i = 0; i < count; i++)
 {
 Add(new TableColumn(ParentTable));
 }
 }

 /// <summary>
 /// Clearing does not reset ParentTable on the columns that are removed.
 /// </summary>
 public void Clear()
 {
 columns.Clear();
 }

 public bool Contains(TableColumn column)
 {
 return columns.Contains(column);
 }

 public void Remove(TableColumn column)
 {
 columns.Remove(column);
 }
 }
}
