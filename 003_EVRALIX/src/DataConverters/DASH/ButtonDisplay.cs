/*
 * Keeps a button's index and text alongside a baseline copy, so HasChanged reports whether either
 * differs from the baseline. Values arrive through XML attributes in ScanAttributes or a two-part
 * shorthand in ParseShorthandButton. They leave either as a full element that carries the baseline
 * or as a compact string without it. SetOriginalValues copies the current values into the
 * baseline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH
{
    public class ButtonDisplay : IXmlReader, IXmlReaderScanAttributes
    {
        public int Index { get; set; }
        public string Text { get; set; }
        private int OriginalIndex;
        private string OriginalText;

        public bool HasChanged 
        {
            get { return Index != OriginalIndex || Text != OriginalText; }
        }
        
        public ButtonDisplay() 
        {
            Index = OriginalIndex = 0;
            Text = OriginalText = String.Empty;
        }

        /// <summary>
        /// The baseline stays at 0 and empty, so new ButtonDisplay(3, "OK") reports HasChanged
        /// until SetOriginalValues runs.
        /// </summary>
        public ButtonDisplay(int index, string text)
        {
            Index = index;
            Text = text;
            OriginalIndex = 0;
            OriginalText = String.Empty;
        }

        public void SetOriginalValues()
        {
            OriginalIndex = Index;
            OriginalText = Text;
        }

        /// <summary>
        /// Names match case-insensitively, and unknown names are ignored. An index or oi value that
        /// fails to parse leaves its field unchanged. Reading oi and ot restores the baseline
        /// written by WriteXml(XmlWriter), so HasChanged survives a round trip.
        /// </summary>
        public void ScanAttributes(string name, string value)
        {
            int parsedIndex;
            switch(name.ToLower())
            {
                case "index":
                    if(int.TryParse(value, out parsedIndex))
                    {
                        Index = parsedIndex;
                        break;
                    }
                    break;
                case "text":
                    Text = value;
                    break;
                case "oi":
                    if (int.TryParse(value, out parsedIndex))
                    {
                        OriginalIndex = parsedIndex;
                        break;
                    }
                    break;
                case "ot":
                    OriginalText = value;
                    break;
                default:
                    break;
            }
        }

        public bool Import(MlReader reader, string NodeName) { return false; }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("button");

            writer.WriteAttributeString("index", Index.ToString());
            writer.WriteAttributeString("text", Text);

            writer.WriteAttributeString("oi", OriginalIndex.ToString());
            writer.WriteAttributeString("ot", OriginalText);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Each depth level indents two spaces after a CRLF, and the text is XML-escaped.
        /// </summary>
        public void WriteXml(StringBuilder Xml, int depth)
        {
            Xml.Append("\r\n");
            Xml.Append(new string(' ', depth * 2));
            // This short form omits the originals.
            Xml.Append(String.Format("<button index='{0}' text='{1}'/>", Index, System.Security.SecurityElement.Escape(Text)));
        }

        /// <summary>
        /// For {" 2 ", " Stop "} this adds index 2 with text "Stop"; a wrong part count, a
        /// non-integer index or blank text adds nothing.
        /// </summary>
        public static void ParseShorthandButton(List<ButtonDisplay> buttonList, string[] button)
        {
            if (button.Length != 2)
            {
                return;
            }

            int tmpIndex;
            if(!int.TryParse(button[0].Trim(), out tmpIndex))
            {
                return;
            }

            string text = button[1].Trim();
            if (!String.IsNullOrWhiteSpace(text))
            {
                buttonList.Add(new ButtonDisplay(tmpIndex, text));
            }
        }

        /// <summary>
        /// Only Index and Text are copied; the copy's baseline is 0 and empty.
        /// </summary>
        public ButtonDisplay Clone()
        {
            return new ButtonDisplay(Index, Text);
        }
    }
}
