using Avalonia.Media;
using EVRALIX.Enums;
using EVRALIX.Xml;
using System;

namespace EVRALIX.Reports
{
    /// <summary>
    /// Represents a Column in a Table.
    /// </summary>
    public class TableColumn : IXmlReader
    {
        /// <summary>
        /// Caption for Column
        /// </summary>
        public String Caption { get; set; }
        /// <summary>
        /// Width of Column
        /// </summary>
        public Int32 Width { get; set; }
        /// <summary>
        /// If the columns should be filled, when Total width of All columns is bigger than page or less
        /// </summary>
        public Boolean Fill { get; set; }
        /// <summary>
        /// Index of this column in table
        /// </summary>
        public Int32 Index { get; internal set; }

        /// <summary>
        /// Alignment of the header caption; Center by default, and WriteXml leaves it out when it
        /// is Center.
        /// </summary>
        public EVRALIX.Reports.HorizontalAlignment CaptionTextAlign { get; set; }
        /// <summary>
        /// Alignment of the cell values; Left by default, and WriteXml leaves it out when it is
        /// Left.
        /// </summary>
        public EVRALIX.Reports.HorizontalAlignment CellValuesTextAlign { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="TableColumn"/> class.
        /// </summary>
        public TableColumn()
        {
            this.Caption = String.Empty;
            // Default width is 100; the unit is set by whatever lays out the table.
            this.Width = 100;
            this.Fill = false;
            this.CaptionTextAlign = EVRALIX.Reports.HorizontalAlignment.Center;
            this.CellValuesTextAlign = EVRALIX.Reports.HorizontalAlignment.Left;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableColumn"/> class.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="width">The width.</param>
        public TableColumn(String caption, Int32 width, Boolean fill)
        {
            this.Caption = caption;
            this.Width = width;
            this.Fill = fill;
            this.CaptionTextAlign = EVRALIX.Reports.HorizontalAlignment.Center;
            this.CellValuesTextAlign = EVRALIX.Reports.HorizontalAlignment.Left;
        }

        /// <summary>
        /// Imports the specified NodeName.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="NodeName">Name of the node.</param>
        public Boolean Import(EVRALIX.Xml.MlReader reader, String NodeName)
        {
            if (NodeName.Equals("Caption"))
            {
                // A missing caption becomes empty so that it is never null.
                this.Caption = reader.ReadTextNodeValue(NodeName) ?? String.Empty;
            }
            else if (NodeName.Equals("Width"))
            {
                this.Width = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("Fill"))
            {
                this.Fill = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("CaptionTextAlign"))
            {
                // Enum.Parse throws on text that is not a member name; a null read falls back to
                // Center.
                this.CaptionTextAlign = (EVRALIX.Reports.HorizontalAlignment)Enum.Parse(typeof(EVRALIX.Reports.HorizontalAlignment), reader.ReadTextNodeValue(NodeName) ?? EVRALIX.Reports.HorizontalAlignment.Center.ToString());
            }
            else if (NodeName.Equals("CellValuesTextAlign"))
            {
                // Falls back to Left on a null read, the same default the constructors and
                // WriteXml use.
                this.CellValuesTextAlign = (EVRALIX.Reports.HorizontalAlignment)Enum.Parse(typeof(EVRALIX.Reports.HorizontalAlignment), reader.ReadTextNodeValue(NodeName) ?? EVRALIX.Reports.HorizontalAlignment.Left.ToString());
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Column");

            writer.WriteElementString("Caption", this.Caption);
            writer.WriteElementString("Width", this.Width.ToString());

            // Only values that differ from the constructor defaults are written; on reading, an
            // absent element keeps the default, so defaults here and in the constructors must
            // agree.
            if (this.Fill)
            {
                writer.WriteElementString("Fill", this.Fill.ToString());
            }
            if (this.CaptionTextAlign != EVRALIX.Reports.HorizontalAlignment.Center)
            {
                writer.WriteElementString("CaptionTextAlign", this.CaptionTextAlign.ToString());
            }
            if (this.CellValuesTextAlign != EVRALIX.Reports.HorizontalAlignment.Left)
            {
                writer.WriteElementString("CellValuesTextAlign", this.CellValuesTextAlign.ToString());
            }
           
            writer.WriteEndElement();
        }
    }
}
