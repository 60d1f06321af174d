/*
 * Holds the look and text of one message box part: colours, justification, font, text and an
 * optional icon. In XML, WriteXml emits an outer element whose attributes ScanAttributes reads.
 * Inside it is a "<NodeName>_Text" child whose attributes and text Import reads, followed by an
 * optional icon child. In the binary project stream, Read must consume the fields in exactly the
 * order Write emits them: version, text colour, background colour, justification, font name, font
 * size, text, then icon.
 */
using System;
using System.Globalization;
using System.Xml;
using Avalonia;
using Avalonia.Media;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement.Details
{
    public class MessageBoxText : IDSISerializer, IXmlReaderScanAttributes
    {
        static readonly short FILEVER = 100;
        public Color TextColor { get; set; } = Colors.Black;
        public Color BackgroundColor { get; set; } = Colors.CornflowerBlue;
        public TextJustification Justification { get; set; } = TextJustification.Center;
        public string FontName { get; set; } = "Arial"; 
        public float FontSize { get; set; } = 10f;
        public string Text { get; set; } = string.Empty;
        /// <summary>
        /// Null after the parameterless constructor, and WriteXml writes no icon element while it
        /// stays null.
        /// </summary>
        public MessageBoxIcon? Icon { get; set; }

        public MessageBoxText()
        {
        }

        public MessageBoxText(bool withIcon)
        {
            if (withIcon) Icon = new Implement.Details.MessageBoxIcon();
        }

        /// <summary>
        /// Reads the outer element's attributes. Unknown names and values that fail to parse are
        /// ignored and leave the current settings.
        /// </summary>
        public void ScanAttributes(string name, string value)
        {
            uint u;
            if (name.Equals("bkgnd_color"))
            {
                // Accepts a plain number or the "0x"-prefixed hex that WriteXml emits.
                if (TryParseColor(value, out u))
                {
                    // Alpha is forced to opaque, so "0x336699" becomes 0xFF336699, and a
                    // background colour read here is never transparent.
                    u |= 0xff000000;
                    this.BackgroundColor = Color.FromUInt32(u);
                }
            }
            else if (name.Equals("justification"))
            {
                TextJustification tj = TextJustification.Center;
                if (TextJustificationClass.TryParseString(value, ref tj)) this.Justification = tj;
            }
        }

        /// <summary>
        /// Caption and message text elements are handled alike. The element's own attributes are
        /// read first, then the reader is returned to the element to read its text.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Caption_Text") || NodeName.Equals("Message_Text"))
            {
                if (reader.Reader.HasAttributes)
                {
                    int cnt = reader.Reader.AttributeCount;
                    for (int i = 0; i < cnt; i++)
                    {
                        reader.Reader.MoveToAttribute(i);
                        string an = reader.Reader.Name;
                        string av = reader.Reader.Value;
                        if (an.Equals("font"))
                        {
                            this.FontName = av;
                        }
                        else if (an.Equals("size"))
                        {
                            float fSize = 0f;
                            // Invariant culture is tried first so that "10.5" parses in any
                            // locale, and the current culture is the fallback. If both fail, the
                            // size stays unchanged.
                            if (float.TryParse(av, NumberStyles.Float, CultureInfo.InvariantCulture, out fSize) || float.TryParse(av, out fSize))
                            {
                                this.FontSize = fSize;
                            }
                        }
                        else if (an.Equals("color"))
                        {
                            uint u;
                            if (TryParseColor(av, out u))
                            {
                                u |= 0xff000000;
                                // Text colour gets the same forced opaque alpha as the background.
                                this.TextColor = Color.FromUInt32(u);
                            }
                        }
                    }
                }
                // MoveToAttribute left the reader on an attribute, and MoveToContent returns it to
                // the owning element before the text is read.
                if (reader.Reader.NodeType == XmlNodeType.Attribute) reader.Reader.MoveToContent();
                this.Text = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Message_Icon"))
            {
                // Replaces any existing icon with the newly read object.
                this.Icon = reader.ReadClassData<MessageBoxIcon>(NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        public void WriteXml(XmlWriter writer, string NodeName)
        {
            writer.WriteStartElement(NodeName);
            // The hex output includes alpha, so the default background writes as 0xFF6495ED, which
            // TryParseColor reads back through its hex branch.
            writer.WriteAttributeString("bkgnd_color", string.Format("0x{0:X}", this.BackgroundColor.ToUInt32()));
            writer.WriteAttributeString("justification", this.Justification.ToXmlString());
            writer.WriteStartElement($"{NodeName}_Text");
            writer.WriteAttributeString("font", this.FontName);
            writer.WriteAttributeString("size", this.FontSize.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("color", string.Format("0x{0:X}", this.TextColor.ToUInt32()));
            writer.WriteValue(this.Text);
            writer.WriteEndElement();
            // The icon is written after the text element as "<NodeName>_Icon", the name Import reads.
            this.Icon?.WriteXml(writer, $"{NodeName}_Icon");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Tries a decimal number with the current culture first. Otherwise it strips a "0x" or
        /// "0X" prefix and parses the rest as hex. Null input returns false.
        /// </summary>
        private static bool TryParseColor(string s, out uint u)
        {
            if (uint.TryParse(s, out u)) return true;
            return s != null && s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                && uint.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out u);
        }

        public void Read(ProjectReader reader)
        {
            // The stored version is read and ignored.
            reader.ReadInt16();
            this.TextColor = Avalonia.Media.Color.FromUInt32(reader.ReadUInt32());
            this.BackgroundColor = Avalonia.Media.Color.FromUInt32(reader.ReadUInt32());
            this.Justification = (TextJustification)reader.ReadByte();
            this.FontName = reader.ReadString();
            this.FontSize = reader.ReadSingle();
            this.Text = reader.ReadString();
            this.Icon = reader.ReadObject<MessageBoxIcon>();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(TextColor.ToUInt32());
            writer.Write(BackgroundColor.ToUInt32());
            writer.Write((byte)this.Justification);
            // The 15 counts the fixed-size fields: 2 for the version, 4 for each of the two
            // colours, 1 for justification and 4 for the font size. The strings and the icon add
            // whatever their writers report.
            int p = 15;
            p += writer.WriteString(FontName);
            writer.Write(FontSize);
            p += writer.WriteString(this.Text);
            p += writer.WriteObject(this.Icon);
            return p;
        }
    }
}
