/*
 * Stores a table's columns, rows, selections and merge groups, and merges either whole selected
 * rows or a rectangular block of selected cells into one group. Selecting a row or column toggles
 * it in SelectedRows or SelectedColumns, and MergeCells reads those sets. Before any cell changes,
 * the merge checks that the selection is adjacent and that no cell is already merged. It then
 * points every member cell at one shared MergedCellCollection and appends that collection to
 * MergedCells.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace EVRALIX.TXTextControl
{
 /// <summary>
 /// Represents a table in a TextControl document.
 /// </summary>
 public class Table
 {
 private readonly TextControl textControl;
 public bool CanMergeCells { get; private set; }
 public bool CanSplit { get; private set; }
 public bool CanSplitCells { get; private set; }
 [Browsable(false)]
 public TableColumnCollection Columns { get; private set;}
 public TableColumnCollection SelectedColumns { get; private set;}
 [Browsable(false)]
 public int ID { get; set;}
 [Browsable(false)]
 public int NestedLevel { get; private set;}
 [Browsable(false)]
 public TableCollection NestedTables { get; private set;}
 [Browsable(false)]
 public Table OuterMostTable { get; private set;}
 [Browsable(false)]
 public Table OuterTable { get; private set;}
 [Browsable(false)]
 public TableRowCollection Rows { get; private set;}
 public TableRowCollection SelectedRows { get; private set;}
 public MergedCellsCollection MergedCells { get; set;} = new MergedCellsCollection();
 public SelectedTableCellCollection SelectedCells { get; private set;} = new SelectedTableCellCollection();
 internal Table(TextControl textControl, Table outerTable = null)
 {
 this.textControl = textControl;
 NestedTables = new TableCollection(textControl);
 // A top-level table links to itself for both properties. A nested table takes the outermost table
 // from its parent, so every depth of nesting shares one root.
 OuterMostTable = outerTable?.OuterMostTable ?? this;
 OuterTable = outerTable ?? this;
 Columns = new TableColumnCollection(this);
 SelectedColumns = new TableColumnCollection(this);
 Rows = new TableRowCollection(this);
 SelectedRows = new TableRowCollection(this);
 }
 /// <summary>
 /// Each row's Select toggles that row in its table's SelectedRows, so calling this when all rows
 /// are already selected deselects them.
 /// </summary>
 public void Select()
 {
 foreach (var row in Rows)
 {
 row.Select();
 }
 }
 /// <summary>
 /// A row already in the set is removed and any other row is added, so two calls restore the
 /// earlier state.
 /// </summary>
 public void Select(TableRow row)
 {
 if (SelectedRows.Contains(row))
 {
 SelectedRows.Remove(row);
 }
 else
 {
 SelectedRows.Add(row);
 }
 }
 public void Select(TableColumn column)
 {
 if (SelectedColumns.Contains(column))
 {
 SelectedColumns.Remove(column);
 }
 else
 {
 SelectedColumns.Add(column);
 }
 }
 /// <summary>
 /// Merges the currently selected rows or cells in the table.
 /// </summary>
 public void MergeCells()
 {
 // Selected rows take precedence, and cells are merged only when no row is selected. With neither
 // selected, nothing happens.
 if (SelectedRows.Count > 0)
 {
 MergeSelectedRows();
 }
 else if (SelectedCells.Count > 0)
 {
 MergeSelectedCells();
 }
 }
 private void MergeSelectedRows()
 {
 var selectedRows = new List<TableRow>();
 foreach (var row in SelectedRows)
 {
 selectedRows.Add(row);
 }
 if (selectedRows.Count < 2)
 {
 return; // no need to merge if fewer than 2 rows are selected
 }
 // Index is the row's 1-based place in Rows. Selected rows 3, 2, 4 sort to 2, 3, 4 and pass the
 // gap check, while rows 2 and 4 would throw.
 selectedRows.Sort((r1, r2) => r1.Index.CompareTo(r2.Index));
 for (int i = 1; i < selectedRows.Count; i++)
 {
 if (selectedRows[i].Index != selectedRows[i - 1].Index + 1)
 {
 throw new InvalidOperationException("Selected rows must be adjacent to merge.");
 }
 }
 // Every cell is checked before any cell is assigned, so a rejected merge leaves no cell pointing
 // at a half-built group.
 foreach (var row in selectedRows)
 {
 foreach (var cell in row.Cells)
 {
 if (cell.IsMerged)
 {
 throw new InvalidOperationException("Cannot merge cells that are already part of a merge.");
 }
 }
 }
 var mergedRows = new MergedCellCollection();
 foreach (var row in selectedRows)
 {
 foreach (var cell in row.Cells)
 {
 if (cell.IsMerged)
 {
 throw new InvalidOperationException("Cannot merge cells that are already part of a merge.");
 }
 mergedRows.Add(cell);
 // All member cells get the same collection instance, and each one's IsMerged becomes true.
 cell.MergedCells = mergedRows;
 }
 }
 MergedCells.Add(mergedRows);
 }
 private void MergeSelectedCells()
 {
 var selectedCells = new List<TableCell>();
 foreach (var cell in SelectedCells)
 {
 selectedCells.Add(cell);
 }
 if (selectedCells.Count < 2)
 {
 return; // no need to merge if fewer than 2 cells are selected
 }
 // Sort by (row index, column position)
 selectedCells.Sort((c1, c2) =>
 {
 int r = c1.ParentRow.Index.CompareTo(c2.ParentRow.Index);
 return r != 0 ? r : c1.ParentColumn.Position.CompareTo(c2.ParentColumn.Position);
 });
 // Group by row
 var cellsByRow = new SortedDictionary<int, List<TableCell>>();
 foreach (var c in selectedCells)
 {
 int rowIndex = c.ParentRow.Index;
 if (!cellsByRow.ContainsKey(rowIndex))
 {
 cellsByRow[rowIndex] = new List<TableCell>();
 }
 cellsByRow[rowIndex].Add(c);
 }
 var rowIndices = cellsByRow.Keys.ToList();
 for (int i = 1; i < rowIndices.Count; i++)
 {
 if (rowIndices[i] != rowIndices[i - 1] + 1)
 {
 throw new InvalidOperationException("Selected cells must be in adjacent rows to merge.");
 }
 }
 // The first row's cell count and its lowest and highest column positions become the reference.
 // For example, rows 2 and 3 both covering positions 1 to 2 pass, but if row 3 covers 2 to 3, its
 // minimum differs and the merge throws.
 int? refCount = null;
 int? refMinPos = null;
 int? refMaxPos = null;
 foreach (var rowIndex in rowIndices)
 {
 var rowCells = cellsByRow[rowIndex];
 rowCells.Sort((c1, c2) => c1.ParentColumn.Position.CompareTo(c2.ParentColumn.Position));
 for (int i = 1; i < rowCells.Count; i++)
 {
 if (rowCells[i].ParentColumn.Position != rowCells[i - 1].ParentColumn.Position + 1)
 {
 throw new InvalidOperationException("Selected cells must be adjacent to merge.");
 }
 }
 int minPos = rowCells[0].ParentColumn.Position;
 int maxPos = rowCells[rowCells.Count - 1].ParentColumn.Position;
 if (!refCount.HasValue)
 {
 refCount = rowCells.Count;
 refMinPos = minPos;
 refMaxPos = maxPos;
 }
 else if (rowCells.Count != refCount.Value || minPos != refMinPos.Value || maxPos != refMaxPos.Value)
 {
 throw new InvalidOperationException("Selected cells must form a rectangular region to merge.");
 }
 }
 // This check runs after the shape is validated and before any cell is assigned, so a failure
 // changes nothing.
 if (selectedCells.Any(c => c.IsMerged))
 {
 throw new InvalidOperationException("Cannot merge cells that are already part of a merge.");
 }
 var mergedGroup = new MergedCellCollection();
 foreach (var cell in selectedCells)
 {
 if (cell.IsMerged)
 {
 throw new InvalidOperationException("Cannot merge cells that are already part of a merge.");
 }
 mergedGroup.Add(cell);
 cell.MergedCells = mergedGroup;
 }
 MergedCells.Add(mergedGroup);
 }
 }
}
