using System;
using System.Collections.Generic;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Reports
{
    /// <summary>
    /// Columns of a report TableObject, in order; each column added gets its position as Index.
    /// Written as a Columns element holding one Column element per column, and read back from it.
    /// </summary>
    public class TableColumnCollection : List<TableColumn>, IXmlReader
    {
        public TableColumnCollection()
        {
        }

        /// <summary>
        /// Starts with count default columns (no caption, width 100, not filling).
        /// </summary>
        public TableColumnCollection(int count) : base(count)
        {
            for (int i = 0; i < count; i++)
                Add(new TableColumn());
        }

        public new void Add(TableColumn column)
        {
            column.Index = Count;
            base.Add(column);
        }

        public Boolean Import(MlReader reader, String NodeName)
        {
            if (!NodeName.Equals("Column"))
                return false;
            TableColumn column = reader.ReadClassData<TableColumn>(NodeName);
            if (column != null)
                Add(column);
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Columns");
            foreach (TableColumn column in this)
                column.WriteXml(writer);
            writer.WriteEndElement();
        }
    }
}
