using System;
using System.ComponentModel;
using System.Linq;

namespace EVRALIX.TXTextControl
{
 /// <summary>
 /// Represents a single row in a table. 
 /// </summary>
 public class TableRow
 {
 /// <summary>
 /// Gets or sets whether this row can break across pages while printing.
 /// </summary>
 [Browsable(false)]
 public bool AllowPageBreak { get; set; }

 /// <summary>
 /// Specifies whether this row is a header row, which appears at the top of each page when wide tables are printed on multiple pages. 
 /// </summary>
 [Browsable(false)]
 public bool IsHeader { get; set; }

 /// <summary>
 /// Gets or sets minimum required height of the Row.
 /// </summary>
 [Browsable(false)]
 public int MinimumHeight { get; set; }
 // Gets the index.
 [Browsable(false)]
 public int Index
 {
 get
 {
 // A row with no table reports -1.
 if (ParentTable == null)
 {
 return -1;
 }

 // The index is 1-based and found by a linear scan, so it shifts when earlier rows are removed.
 for (int i = 0; i < ParentTable.Rows.Count; i++)
 {
 if (ReferenceEquals(ParentTable.Rows[i], this))
 {
 return i + 1; // 1-based position
 }
 }
 return -1;
 }
 }
 /// <summary>
 /// Gets the cells of the row.
 /// </summary>
 public TableCellCollection Cells { get; private set; }

 /// <summary>
 /// Returns the table to which this row belongs.
 /// </summary>
 public Table ParentTable { get; internal set;}
 /// <summary>
 /// The height in twips is the tallest RequiredHeight among the cells, raised to MinimumHeight when
 /// that is larger.
 /// </summary>
 public int Height
 {
 get
 {
 int maxHeight = 0;
 foreach (TableCell cell in Cells)
 {
 if (cell.RequiredHeight > maxHeight)
 {
 maxHeight = cell.RequiredHeight;
 }
 }

 if (maxHeight < MinimumHeight)
 {
 maxHeight = MinimumHeight;
 }

 return maxHeight;
 }
 }
 [Browsable(false)]
 public TableCellFormat CellFormat { get; set;} = new TableCellFormat();

 // Constructs a TableRow object.
 internal TableRow(Table table)
 {
 ParentTable = table;
 Cells = new TableCellCollection(this);
 // Initialize one cell for each column.
 foreach (var column in table.Columns)
 {
 Cells.Add(new TableCell(this, column));
 }
 }
 /// <summary>
 /// Selects the row in the table.
 /// </summary>
 public void Select() => ParentTable?.Select(this);
 }
}
