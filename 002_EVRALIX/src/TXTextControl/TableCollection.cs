/*
 * Holds the tables of one TextControl as a list, with null-checked add methods and a factory that
 * builds an empty table of a given size. GetItem returns null for an index outside 0 to Count-1
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace EVRALIX.TXTextControl
{
 public sealed class TableCollection : List<Table>
 {
 public TextControl TextControl { get; private set; }
 public bool CanAdd => canAdd;
 public bool GridLines { get; set;}
 private readonly bool canAdd = true;

 // Internal constructor.
 internal TableCollection(TextControl textControl)
 {
 TextControl = textControl;
 }

 public Table GetItem(int index)
 {
 if (index < 0 || index >= Count)
 {
 return null;
 }
 return this[index];
 }
 public void Add(Table table)
 {
 ArgumentNullException.ThrowIfNull(table, nameof(table));
 if (!canAdd)
 {
 throw new InvalidOperationException("A table cannot be added at the current input position.");
 }
 base.Add(table);
 }

 public void Add(Table table, int index)
 {
 ArgumentNullException.ThrowIfNull(table, nameof(table));
 if (!canAdd)
 {
 throw new InvalidOperationException("A table cannot be added at the current input position.");
 }
 Insert(index, table);
 }

 public Table Add(int rows, int columns)
 {
 if (!canAdd)
 {
 throw new InvalidOperationException("A table cannot be added at the current input position.");
 }
 var newTable = new Table(TextControl);
 newTable.Columns.Add(columns);
 // Columns are added before rows because a TableRow built by its constructor gets one cell for
 // each column the table already has.
 newTable.Rows.Add(rows);
 base.Add(newTable);
 return newTable;
 }
 }
}
