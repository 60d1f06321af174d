using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml;
using EVRALIX.Draw;
using SkiaSharp;

namespace EVRALIX.Xml
{
    /// <summary>
    /// Reads values that the writers store in their own forms: colours (ARGB number, "#AARRGGBB"
    /// or a colour name, or a COLORREF number), scales written by DrawMlWriter, and the text or
    /// end of an element on a plain XmlReader walked by Read().
    /// </summary>
    public static class ParseData
    {
        /// <summary>
        /// The element text as a colour: a decimal ARGB value (as written from a colour's integer
        /// value), "#AARRGGBB"/"#RRGGBB", or a colour name; anything else gives black.
        /// </summary>
        public static SKColor ReadSKColorNodeValue(MlReader reader, string NodeName)
        {
            return ParseColor(reader.ReadTextNodeValue(NodeName), false);
        }

        /// <summary>
        /// Like ReadSKColorNodeValue, but a number is a Windows COLORREF (0x00BBGGRR), always opaque.
        /// </summary>
        public static SKColor ReadSKCOLORREFNodeValue(MlReader reader, string NodeName)
        {
            return ParseColor(reader.ReadTextNodeValue(NodeName), true);
        }

        /// <summary>
        /// Reads the XScale and YScale attributes written by DrawMlWriter.WriteAttributeScaleValue
        /// (current culture first, then invariant); a missing value reads as 0.
        /// </summary>
        public static Scale ReadAttributeScaleValue(MlReader reader, string NodeName)
        {
            return new Scale(ParseFloat(reader.GetAttribute("XScale")), ParseFloat(reader.GetAttribute("YScale")));
        }

        /// <summary>
        /// On the start element NodeName of a reader walked with Read(): returns its text, trimmed,
        /// and leaves the reader on its end element (on the element itself when it is empty).
        /// </summary>
        public static string ReadTextNodeValue(XmlReader reader, ref string NodeName)
        {
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                return string.Empty;
            int depth = reader.Depth;
            var text = new StringBuilder();
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
                if (reader.NodeType is XmlNodeType.Text or XmlNodeType.CDATA or XmlNodeType.Whitespace or XmlNodeType.SignificantWhitespace)
                    text.Append(reader.Value);
            }
            return text.ToString().Trim();
        }

        /// <summary>
        /// On the start element NodeName of a reader walked with Read(): moves to its end element,
        /// passing over everything inside; an empty element is left as it is.
        /// </summary>
        public static void ReadToEndElement(XmlReader reader, ref string NodeName)
        {
            if (reader.NodeType != XmlNodeType.Element || reader.IsEmptyElement)
                return;
            int depth = reader.Depth;
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
            }
        }

        private static float ParseFloat(string text)
        {
            text = text?.Trim();
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out float value)
                || float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return value;
            return 0f;
        }

        private static SKColor ParseColor(string text, bool colorRef)
        {
            text = text?.Trim() ?? string.Empty;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number))
            {
                uint v = unchecked((uint)number);
                if (colorRef)
                    return new SKColor((byte)(v & 0xFF), (byte)((v >> 8) & 0xFF), (byte)((v >> 16) & 0xFF), 255);
                return new SKColor(v);
            }
            if (SKColor.TryParse(text, out SKColor color))
                return color;
            FieldInfo named = typeof(SKColors).GetField(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named?.GetValue(null) is SKColor namedColor)
                return namedColor;
            return SKColors.Black;
        }
    }
}
