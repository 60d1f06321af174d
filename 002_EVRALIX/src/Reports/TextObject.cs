using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Avalonia.Media;
using EVRALIX.TXTextControl;
using EVRALIX.Xml;

namespace EVRALIX.Reports
{
    /// <summary>
    /// This is a very simple class for putting text in a page.
    /// </summary>
    public class TextObject : IDocumentObject, IXmlReader
    {
        #region Data Members

        public string Text { get; set; } = string.Empty;
        public bool IsBold { get; private set; }
        public bool IsItalic { get; private set; }
        public FontUnderlineStyle IsUnderline { get; private set; } = FontUnderlineStyle.None;
        public bool IsStrikeout { get; private set; }
        public float PointSize { get; set; } = 12;
        public HorizontalAlignment Alignment { get; set; } = HorizontalAlignment.Left;
        public string FontName { get; set; } = "Arial";
        public Color TextColor {  get; set; } = Colors.Black;

        #endregion Data Members


        #region Constructors


        public TextObject() 
        { 
        }

        public TextObject(string text, float pointSize, HorizontalAlignment alignment = HorizontalAlignment.Left, bool isBold = false, bool isItalic = false, FontUnderlineStyle underline = FontUnderlineStyle.None, bool isStrikeout = false, string fontName = "Arial")
        {
            Text = text;
            PointSize = pointSize;
            Alignment = alignment;
            FontName = fontName;
            IsBold = isBold;
            IsItalic = isItalic;
            IsUnderline = underline;
            IsStrikeout = isStrikeout;
        }

        public TextObject(string text, float pointSize, Color textColor, HorizontalAlignment alignment = HorizontalAlignment.Left, bool isBold = false, bool isItalic = false, FontUnderlineStyle underline = FontUnderlineStyle.None, bool isStrikeout = false, string fontName = "Arial")
        {
            Text = text;
            PointSize = pointSize;
            Alignment = alignment;
            FontName = fontName;
            TextColor = textColor;
            IsBold = isBold;
            IsItalic = isItalic;
            IsUnderline = underline;
            IsStrikeout = isStrikeout;
        }

#endregion Constructors


#region Public Methods


        /// <summary>
        /// Text is inserted as a TextField. Selecting it applies the formatting, then the caret
        /// moves after it. Selection.Start is zero-based while TextField.Start is one-based, hence
        /// the minus one.
        /// </summary>
        public void Draw(TextControl textControl, float scale)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            TextField textField = new TextField(Text);
            textControl.TextFields.Add(textField);
            textControl.Selection.Start = textField.Start - 1;
            textControl.Selection.Length = textField.Length;
            textControl.Selection.Bold = IsBold;
            textControl.Selection.Italic = IsItalic;
            textControl.Selection.Strikeout = IsStrikeout;
            textControl.Selection.Underline = IsUnderline;
            textControl.Selection.FontName = FontName;
            textControl.Selection.FontSize = GraphicUtil.PointToTwips(PointSize);
            textControl.Selection.ForeColor = TextColor;
            textControl.Selection.ParagraphFormat.Alignment = Alignment.ToTXTextAlignment();
            textControl.Selection.Length = 0;
            textControl.Selection.Start = (textField.Start - 1 + textField.Length);
        }

        /// <summary>
        /// Imports the selected node name with the information from the MlReader object.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="NodeName"></param>
        /// <returns></returns>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Text"))
            {
                Text = XmlString.FromXmlString(reader.ReadTextNodeValue(NodeName));
            }
            else if (NodeName.Equals("FontStyle"))
            {
                // Style names are matched by substring within the concatenated string, for example
                // "BoldItalic". Strikeout is read back the same way.
                string styles = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                if (styles.Contains("Bold"))
                    IsBold = true;
                if (styles.Contains("Italic"))
                    IsItalic = true;
                if (styles.Contains("Underline"))
                    IsUnderline = FontUnderlineStyle.Single;
                if (styles.Contains("Strikeout"))
                    IsStrikeout = true;
            }
            else if (NodeName.Equals("PointSize"))
            {
                PointSize = reader.ReadFloatNodeValue(NodeName);
            }
            else if (NodeName.Equals("Alignment"))
            {
                var enumType = typeof(HorizontalAlignment);
                string enumVal = reader.ReadTextNodeValue(NodeName) ?? HorizontalAlignment.Left.ToString();
                // Enum.Parse throws if the stored text is not a HorizontalAlignment name.
                Alignment = (HorizontalAlignment)Enum.Parse(enumType, enumVal);
            }
            else if (NodeName.Equals("FontName"))
            {
                FontName = reader.ReadTextNodeValue(NodeName) ?? "Arial";
            }
            else if (NodeName.Equals("TextColor"))
            {
                // Only the low 24 bits are used, with alpha forced to 255. This matches the ARGB
                // value from ToUInt32, except that transparency is lost.
                long color = reader.ReadLongNodeValue(NodeName);
                TextColor = Color.FromArgb(255, (byte)(color >> 16), (byte)(color >> 8), (byte)color);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the data in this instance to a mark-up language
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("TextObject");
            if (!string.IsNullOrEmpty(Text))
            {
                writer.WriteElementString("Text", XmlString.ToXmlString(Text));
            }

            StringBuilder styles = new StringBuilder();
            if (IsBold) styles.Append("Bold");
            if (IsItalic) styles.Append("Italic");
            if (IsUnderline != FontUnderlineStyle.None) styles.Append("Underline");
            if (IsStrikeout) styles.Append("Strikeout");
            if (styles.Length > 0)
            {
                writer.WriteElementString("FontStyle", styles.ToString());
            }

            if (PointSize != 12)
            {
                // PointSize.ToString uses the current culture, while ReadFloatNodeValue may parse
                // differently on systems with a comma decimal separator.
                writer.WriteElementString("PointSize", PointSize.ToString());
            }

            if (Alignment != HorizontalAlignment.Left)
            {
                writer.WriteElementString("Alignment", Alignment.ToString());
            }

            if (FontName != "Arial")
            {
                writer.WriteElementString("FontName", FontName.ToString());
            }

            if (TextColor != Colors.Black)
            {
                // This is a uint value; Import reads it back as a long, since with alpha 255 it
                // goes past int.MaxValue.
                writer.WriteElementString("TextColor", TextColor.ToUInt32().ToString());
            }

            writer.WriteEndElement(); // TextObject
        }
        #endregion Public Methods
    }

    /// <summary>
    /// This is a wrapper class for converting new line characters and carriage return characters,
    /// since those characters are reserved in xml.  Carriage returns are replaced by their
    /// special literal strings, similar to escape sequences(for example a tab character replaced by '\t').
    /// </summary>
    public static class XmlString
    {
        /// <summary>
        /// Converts a string to an xml safe string.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToXmlString(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // A run of backslashes in front of an r, n, CR or LF is doubled, so the text's own
            // backslash-r or backslash-n keeps an even run and reads back as it was. A CR or LF
            // becomes backslash-r or backslash-n, which leaves an odd run. Example: "C:\new"
            // becomes "C:\\new"; other backslashes, such as in "\\server", are kept as they are.
            return Regex.Replace(value, @"(\\*)([rn\r\n])", m => m.Groups[1].Value + m.Groups[1].Value + m.Groups[2].Value switch { "\r" => "\\r", "\n" => "\\n", var c => c });
        }


        /// <summary>
        /// Converts XML Text back to system string with new line characters.
        /// </summary>
        /// <param name="XmlString"></param>
        /// <returns></returns>
        public static string FromXmlString(string XmlString)
        {
            if (XmlString == null)
            {
                return string.Empty;
            }

            // An odd run of backslashes in front of an r or n ends in a CR or LF; the rest of the
            // run, and an even run, are halved.
            XmlString = Regex.Replace(XmlString, @"(\\+)([rn])", m => new string('\\', m.Groups[1].Length / 2) + (m.Groups[1].Length % 2 == 0 ? m.Groups[2].Value : m.Groups[2].Value == "r" ? "\r" : "\n"));
            // The non-breaking space entity is turned into a normal space on load only;
            // ToXmlString has no reverse step.
            return XmlString.Replace("&#160;"," ");
        }
    }
}
