/*
 * Holds a report table as a column collection and a row collection and draws it into a TextControl
 * as a native table: a caption row first, then one table row per data row. Columns are built from
 * captions, widths or ready column objects; widths are hundredths of an inch for fixed columns and
 * relative weights for fill columns. InitializeReader reads the Table element's attributes, Import
 * reads its child nodes by name, and WriteXml writes the same element, attribute and child layout
 * back out.
 */
using System.Xml;
using Avalonia.Media;
using EVRALIX.TXTextControl;
using EVRALIX.Xml;

namespace EVRALIX.Reports
{
    public class TableObject : IDocumentObject, IXmlReader, IXmlReaderPreProcess
    {

        public bool UseAltRowColors { get; set; }
        public TableColumnCollection Columns { get; private set; }
        public TableRowCollection Rows { get; private set; }

        public TableObject()
        {
            UseAltRowColors = false;
            Columns = new TableColumnCollection();
            Rows = new TableRowCollection();
        }

        /// <summary>
        /// Columns starts with capacity but no items, so SetColumnNames adds every name as a new
        /// non-fill column 100 wide.
        /// </summary>
        public TableObject(string[] columns)
        {
            UseAltRowColors = false;
            Columns = new TableColumnCollection(columns.Length);
            SetColumnNames(columns);
            Rows = new TableRowCollection();
        }

        /// <summary>
        /// Names go first so the widths then replace the 100 default; widths must have at least as
        /// many entries as columnNames, since SetColumnWidths indexes widths for every existing
        /// column.
        /// </summary>
        public TableObject(string[] columnNames, int[] widths, bool altRowColors)
        {
            UseAltRowColors = altRowColors;
            Columns = new TableColumnCollection(columnNames.Length);
            SetColumnNames(columnNames);
            SetColumnWidths(widths);
            Rows = new TableRowCollection();
        }

        public TableObject(TableColumn[] columns)
        {
            UseAltRowColors = false;
            TableColumnCollection tableColumns = new TableColumnCollection();
            foreach (TableColumn column in columns)
            {
                tableColumns.Add(column);
            }

            Columns = tableColumns;
            Rows = new TableRowCollection();
        }

        /// <summary>
        /// Existing columns are recaptioned by position, which needs columnNames to be at least
        /// Columns.Count long; extra names become new columns. Example: 2 columns with names A, B,
        /// C gives captions A, B plus a new column C.
        /// </summary>
        public void SetColumnNames(string[] columnNames)
        {
            int i;
            
            for (i = 0; i < Columns.Count; i++)
            {
                Columns[i].Caption = columnNames[i];
            }

            // Make sure there are enough columns
            if (Columns.Capacity < columnNames.Length)
            {
                Columns.Capacity = columnNames.Length;
            }

            while (i < columnNames.Length)
            {
                Columns.Add(new TableColumn(columnNames[i], 100, false));
                i++;
            }
        }

        /// <summary>
        /// Same rule as SetColumnNames; extra widths add columns captioned with a single space.
        /// </summary>
        public void SetColumnWidths(int[] widths)
        {
            int i;
            
            for (i = 0; i < Columns.Count; i++)
            {
                Columns[i].Width = widths[i];
            }

            // Make sure there are enough columns
            if (Columns.Capacity < widths.Length)
            {
                Columns.Capacity = widths.Length;
            }

            while (i < widths.Length)
            {
                Columns.Add(new TableColumn(" ", widths[i], false));
                i++;
            }
        }


        public void Draw(TextControl textControl, float scale)
        {
            // Set up table properties
            EVRALIX.TXTextControl.Table table = textControl.Tables.Add(Rows.Count + 1, Columns.Count);

            // Get remaining width of the page
            double remainingPageWidth = (textControl.PageSize.Width - textControl.PageMargins.Left - textControl.PageMargins.Right) / 100d;

            // calculate total column width
            double totalColumnWidth = 0;
            // Fill widths are summed as weights and fixed widths in hundredths of an inch; the
            // fixed total comes off the usable page width.
            double totalFixedWidth = 0;
            foreach (TableColumn c in Columns)
            {
                if (c.Fill)
                {
                    totalColumnWidth += c.Width;
                }
                else
                {
                    totalFixedWidth += c.Width;
                }
            }

            // Example: usable width 6.5 in, fixed 150 gives remainder 5.0; fill weights 1 and 3
            // then get 1.25 and 3.75 in.
            double remainderWidth = remainingPageWidth - (totalFixedWidth/100);

            // Set column widths and captions
            for (int i = 0; i < Columns.Count; i++)
            {
                // Text control table columns and rows are 1-based, hence i + 1 and row 1 for
                // captions.
                EVRALIX.TXTextControl.TableColumn col = table.Columns.GetItem(i + 1);
                EVRALIX.Reports.TableColumn column = Columns[i];
                if (column.Fill)
                {
                    col.Width = GraphicUtil.InchesToTwips((float)(remainderWidth * column.Width / totalColumnWidth));
                }
                else
                {
                    col.Width = GraphicUtil.InchesToTwips((float)column.Width/100);
                }

                EVRALIX.TXTextControl.TableCell cell = table.Rows[1].Cells[i + 1];
                Avalonia.Media.Color outColor = Avalonia.Media.Colors.Black;
                TableCell.Draw(textControl, cell, column.Caption, outColor, column.CaptionTextAlign.ToTXTextAlignment(), EVRALIX.TXTextControl.VerticalAlignment.Center, true, true);
            }

            // Data rows fill the table rows after the caption row.
            Rows.Draw(textControl, table, this);

        }


        /// <summary>
        /// Columns and Rows are filled in place; other node names return false.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("UseAltRowColors"))
            {
                this.UseAltRowColors = reader.ReadBooleanNodeValue(NodeName);
            }

            if (NodeName.Equals("Columns"))
            {
                reader.ReadObjectData<TableColumnCollection>(Columns, NodeName);
            }
            else if (NodeName.Equals("Rows"))
            {
                reader.ReadObjectData<TableRowCollection>(Rows, NodeName);
            }
            else
            {
                return false;
            }

            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Table");
            // UseAltRowColors is written as an attribute, matching InitializeReader, and Columns
            // precede Rows.
            writer.WriteAttributeString("UseAltRowColors", UseAltRowColors.ToString());
            Columns.WriteXml(writer);
            Rows.WriteXml(writer);
            writer.WriteEndElement();
        }

        public void InitializeReader(MlReader reader)
        {
            UseAltRowColors = reader.ReadAttributeBooleanValue("UseAltRowColors");
            int columnCount = reader.ReadAttributeIntValue("ColumnCount");
            if (columnCount > 0)
            {
                // ColumnCount only presizes Columns; zero or negative leaves it as it is.
                Columns.Capacity = columnCount;
            }
        }

        /// <summary>
        /// Adds a cell to the row for every column and returns the row.
        /// </summary>
        /// <returns></returns>
        public TableRow GetNewRow()
        {
            TableRow newRow = new TableRow();
            // Counts down only to add exactly Columns.Count empty cells; the new row is also
            // appended to Rows.
            int i = Columns.Count;
            while (--i >= 0)
            {
                newRow.Cells.Add(new TableCell());
            }

            Rows.Add(newRow);
            return newRow;
        }

    }
}
