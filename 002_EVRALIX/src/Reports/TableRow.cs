using System;
using System.Collections.Generic;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Reports
{
    /// <summary>
    /// One data row of a report TableObject: a cell per column, written as a Row element holding
    /// the Cell elements.
    /// </summary>
    public class TableRow : IXmlReader
    {
        public List<TableCell> Cells { get; } = new List<TableCell>();

        public Boolean Import(MlReader reader, String NodeName)
        {
            if (!NodeName.Equals("Cell"))
                return false;
            TableCell cell = reader.ReadClassData<TableCell>(NodeName);
            if (cell != null)
                Cells.Add(cell);
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Row");
            foreach (TableCell cell in Cells)
                cell.WriteXml(writer);
            writer.WriteEndElement();
        }
    }
}
