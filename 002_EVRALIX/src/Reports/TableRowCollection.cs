using System;
using System.Collections.Generic;
using System.Xml;
using EVRALIX.TXTextControl;
using EVRALIX.Xml;

namespace EVRALIX.Reports
{
    /// <summary>
    /// Data rows of a report TableObject, written as a Rows element and read back from it; Draw
    /// fills the text table below its caption row.
    /// </summary>
    public class TableRowCollection : List<TableRow>, IXmlReader
    {
        /// <summary>
        /// Background of every second data row when the table uses alternating row colours.
        /// </summary>
        private static readonly Avalonia.Media.Color AltRowColor = Avalonia.Media.Color.FromRgb(0xEE, 0xEE, 0xEE);

        public Boolean Import(MlReader reader, String NodeName)
        {
            if (!NodeName.Equals("Row"))
                return false;
            TableRow row = reader.ReadClassData<TableRow>(NodeName);
            if (row != null)
                Add(row);
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Rows");
            foreach (TableRow row in this)
                row.WriteXml(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Row i goes to table row i + 2 (row 1 holds the captions), each cell aligned as its
        /// column's CellValuesTextAlign; cells beyond the table's columns are left out.
        /// </summary>
        public void Draw(TextControl textControl, Table table, TableObject tableObject)
        {
            for (int i = 0; i < Count; i++)
            {
                TableRow row = this[i];
                int cellCount = Math.Min(row.Cells.Count, tableObject.Columns.Count);
                for (int j = 0; j < cellCount; j++)
                {
                    EVRALIX.TXTextControl.TableCell target = table.Rows[i + 2].Cells[j + 1];
                    EVRALIX.TXTextControl.HorizontalAlignment align = tableObject.Columns[j].CellValuesTextAlign.ToTXTextAlignment();
                    if (tableObject.UseAltRowColors && i % 2 == 1)
                        row.Cells[j].Draw(textControl, target, AltRowColor, align);
                    else
                        row.Cells[j].Draw(textControl, target, align);
                }
            }
        }
    }
}
