using Avalonia.Media;
using EVRALIX.Enums;
using EVRALIX.TXTextControl;
using EVRALIX.Xml;
using System;
using System.Xml;

namespace EVRALIX.Reports
{
    /// <summary>
    /// TableCell..
    /// </summary>
    public class TableCell : IXmlReaderPreProcess, IXmlReader
    {
        /// <summary>
        /// Value of this cell
        /// </summary>
        public String Value { get; set; }
        /// <summary>
        /// Color of the text
        /// </summary>
        public Color TextColor { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableCell"/> class.
        /// </summary>
        public TableCell()
            : base()
        {
            Value = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableCell"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public TableCell(String value)
            : base()
        {
            Value = value;
        }

        /// <summary>
        /// This is the initial node, where reading should start
        /// </summary>
        /// <param name="reader"></param>
        public void InitializeReader(EVRALIX.Xml.MlReader reader)
        {
            // Read when the reader starts on this element, because the colour is an attribute and
            // not a child node.
            TextColor = reader.ReadAttributeColorValue("TextColor").ToAvaloniaColor();
        }

        /// <summary>
        /// Imports the specified NodeName.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="NodeName">Name of the node.</param>
        public Boolean Import(EVRALIX.Xml.MlReader reader, String NodeName)
        {
            // Only the "Value" child belongs to a cell; returning false lets the caller deal with
            // any other node.
            if (NodeName.Equals("Value"))
            {
                // Reverses the XmlString.ToXmlString encoding used by WriteXml, so both sides must
                // stay in step.
                Value = XmlString.FromXmlString(reader.ReadTextNodeValue(NodeName));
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
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Cell");

            // The colour is written as its packed 32-bit number, which the reader turns back into
            // a colour.
            writer.WriteAttributeString("TextColor", TextColor.ToUInt32().ToString());
            writer.WriteElementString("Value", XmlString.ToXmlString(Value));

            writer.WriteEndElement();
        }

        /// <summary>
        /// Draws the cell into the table
        /// </summary>
        /// <param name="textControl">the TextControl</param>
        /// <param name="cell">The table cell</param>
        /// <param name="halign">Horizontal alignment</param>
        /// <param name="valign">Vertical alignment</param>
        /// <param name="isBold">If the text is bold or not</param>
        /// <param name="isBordered">If the cell is bordered</param>
        public void Draw(TextControl textControl, EVRALIX.TXTextControl.TableCell cell, EVRALIX.TXTextControl.HorizontalAlignment halign = EVRALIX.TXTextControl.HorizontalAlignment.Left,
                               EVRALIX.TXTextControl.VerticalAlignment valign = EVRALIX.TXTextControl.VerticalAlignment.Bottom,
                               Boolean isBold = false, Boolean isBordered = true)
        {
            // Draws with this cell's own text and colour through the static overload.
            Draw(textControl, cell, this.Value, this.TextColor, halign, valign, isBold, isBordered);
        }

        public static void Draw(TextControl textControl, EVRALIX.TXTextControl.TableCell cell, String text, Color textColor, EVRALIX.TXTextControl.HorizontalAlignment halign = EVRALIX.TXTextControl.HorizontalAlignment.Left,
            EVRALIX.TXTextControl.VerticalAlignment valign = EVRALIX.TXTextControl.VerticalAlignment.Bottom,
            Boolean isBold = false, Boolean isBordered = true)
        {
            // An empty cell gets one space, so the selection below has text to take the font and
            // alignment.
            cell.Text = String.IsNullOrEmpty(text) ? " " : text;
            cell.CellFormat.VerticalAlignment = valign;
            cell.CellFormat.LeftBorderWidth = cell.CellFormat.RightBorderWidth = isBordered ? 1 : 0;
            cell.CellFormat.BottomBorderWidth = cell.CellFormat.TopBorderWidth = isBordered ? 1 : 0;

            EVRALIX.TXTextControl.Selection sel = textControl.Selection;
            // The selection starts one before cell.Start, so the cell positions are taken as
            // one-based and the selection as zero-based.
            sel.Start = cell.Start - 1;
            sel.Length = cell.Length;
            sel.ForeColor = textColor;
            sel.Bold = isBold;
            sel.FontName = "Arial";
            // Font size is given in twips: 10 points is 200.
            sel.FontSize = GraphicUtil.PointToTwips(10f);
            sel.ParagraphFormat.Alignment = halign;
            // Setting the length to zero leaves only a caret, so later typing does not replace the
            // cell text.
            sel.Length = 0;
        }
        /// <summary>
        /// Like the other Draw methods, but always bordered and with a background colour; it keeps
        /// the same order of steps.
        /// </summary>
        public void Draw(TextControl textControl, EVRALIX.TXTextControl.TableCell cell, Color backColor, EVRALIX.TXTextControl.HorizontalAlignment halign = EVRALIX.TXTextControl.HorizontalAlignment.Left,
                               EVRALIX.TXTextControl.VerticalAlignment valign = EVRALIX.TXTextControl.VerticalAlignment.Bottom,
                               Boolean isBold = false)
        {
            cell.Text = String.IsNullOrEmpty(this.Value) ? " " : this.Value;
            cell.CellFormat.VerticalAlignment = valign;
            cell.CellFormat.LeftBorderWidth = cell.CellFormat.RightBorderWidth = 1;
            cell.CellFormat.BottomBorderWidth = cell.CellFormat.TopBorderWidth = 1;
            cell.CellFormat.BackColor = backColor;

            EVRALIX.TXTextControl.Selection sel = textControl.Selection;
            sel.Start = cell.Start - 1;
            sel.Length = cell.Length;
            sel.ForeColor = this.TextColor;
            sel.Bold = isBold;
            sel.FontName = "Arial";
            sel.FontSize = GraphicUtil.PointToTwips(10f);
            sel.ParagraphFormat.Alignment = halign;
            sel.Length = 0;
        }
    }
}
