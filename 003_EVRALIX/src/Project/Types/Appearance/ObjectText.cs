/*
 * Holds the text formatting of a drawing object: font, size, colour, style flags, horizontal and
 * vertical alignment, anchor point and rotation. Like the symbol appearance, it serializes through
 * a versioned binary record, an embedded binary record and XML. IsDefaultColor links these paths.
 * The binary readers derive it from the colour, and the XML reader clears it when a TextColor node
 * appears. WriteXml omits the colour while it is set.
 */
using EVRALIX.Draw;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using System;
using System.Xml;

namespace EVRALIX.Project.Types.Appearance
{
    public class ObjectText : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        /// <summary>
        /// 0x66 is the newest standard record; Read still accepts older ones, gating TextRotate on
        /// 0x65 and VAlignment on 0x66.
        /// </summary>
        private static readonly short FILEVER = 0x66;
        private static readonly short EmbeddedFILEVER = 0x64;
        public string FontType { get; set; } = "Arial";
        public int FontSize { get; set; } = 12;
        public SKColor TextColor { get; set; } = SKColors.Black;
        public TextStyle TextStyle { get; set; }
        public Justification Justification { get; set; }
        public VAlignment VAlignment { get; set; } = VAlignment.Middle;
        public int XAnchor { get; set; }
        public int YAnchor { get; set; }
        public int TextRotate { get; set; }

        /// <summary>
        /// True while the colour counts as default; WriteXml then leaves TextColor out of the XML.
        /// </summary>
        public bool IsDefaultColor { get; set; } = true;

        public ObjectText()
        {

        }

        #region Serialization

        public void Read(ProjectReader reader)
        {
            // Fields are read in the same order Write emits them. A 0x64 record stops after
            // YAnchor, so TextRotate and VAlignment keep their current values, 0 and Middle on a
            // fresh object.
            short ver = reader.ReadInt16();
            FontType = reader.ReadString();
            FontSize = reader.ReadInt32();
            TextColor = reader.ReadColor();
            // Enum values are stored as single bytes and cast straight back.
            TextStyle = (TextStyle)reader.ReadByte();
            Justification = (Justification)reader.ReadByte();
            XAnchor = reader.ReadInt32();
            YAnchor = reader.ReadInt32();
            if(ver >= 0x65) TextRotate = reader.ReadInt32();
            if (ver >= 0x66) VAlignment = (VAlignment)reader.ReadByte();
            // Binary data does not record whether the colour was customised, so any non-black
            // colour is treated as custom and the XML writer emits TextColor.
            IsDefaultColor = TextColor == SKColors.Black;
        }

        public int Write(ProjectWriter writer)
        {
            // ret collects the length reported by WriteString, the only variable-size field.
            int ret = 0;
            writer.Write(FILEVER);
            ret += writer.WriteString(FontType);
            writer.Write(FontSize);
            writer.WriteSKColor(TextColor);
            writer.Write((byte)TextStyle);
            writer.Write((byte)Justification);
            writer.Write(XAnchor);
            writer.Write(YAnchor);
            writer.Write(TextRotate);
            writer.Write((byte)VAlignment);
            // 2 version + 4 size + 4 colour + 1 style + 1 justification + 4 + 4 anchors + 4
            // rotation + 1 vertical alignment = 25 bytes, plus the font name length.
            return 2+4+4+1+1+4+4+4+1 + ret;
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            // Version stamp skipped; the embedded layout always carries TextRotate and VAlignment.
            reader.ReadInt16();
            FontType = reader.ReadString();
            FontSize = reader.ReadInt32();
            TextColor = reader.ReadColor();
            TextStyle = (TextStyle)reader.ReadByte();
            Justification = (Justification)reader.ReadByte();
            XAnchor = reader.ReadInt32();
            YAnchor = reader.ReadInt32();
            TextRotate = reader.ReadInt32();
            VAlignment = (VAlignment)reader.ReadByte();
            IsDefaultColor = TextColor == SKColors.Black;
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            int ret = 0;
            // Writes 0x64 yet lays out every field Write does, which is the layout
            // ReadEmbeddedFormat expects.
            writer.Write(EmbeddedFILEVER);
            ret += writer.WriteString(FontType);
            writer.Write(FontSize);
            writer.WriteSKColor(TextColor);
            writer.Write((byte)TextStyle);
            writer.Write((byte)Justification);
            writer.Write(XAnchor);
            writer.Write(YAnchor);
            writer.Write(TextRotate);
            writer.Write((byte)VAlignment);
            return 2 + 4 + 4 + 1 + 1 + 4 + 4 + 4 +1 + ret;
        }
        #endregion Serialization

        #region XML
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("FontType"))
            {
                FontType = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("FontSize"))
            {
                FontSize = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("TextColor"))
            {
                string str = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                TextColor = str?.ParseXmlStringToSKColor() ?? SKColors.Black;
                // Any explicit TextColor node marks the colour custom, even black, so it is
                // written back out.
                IsDefaultColor = false;
            }
            else if (NodeName.Equals("TextStyle"))
            {
                string str = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // Styles are found by substring, so a value such as "Bold, Italic" yields both
                // flags.
                TextStyle = str.ParseXmlStringToTextStyle();
            }
            else if (NodeName.Equals("Justification"))
            {
                // An unrecognised justification string leaves the previous value in place.
                if (JustificationClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out Justification value))
                {
                    Justification = value;
                }
            }
            else if (NodeName.Equals("VAlignment"))
            {
                // An unmatched string keeps the current alignment rather than forcing Middle.
                if (VAlignmentClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out VAlignment value))
                {
                    VAlignment = value;
                }
            }
            else if (NodeName.Equals("X_Anchor"))
            {
                XAnchor = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("Y_Anchor"))
            {
                YAnchor = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("TextRotate"))
            {
                TextRotate = reader.ReadIntNodeValue(NodeName);
            }
            else return false;
            return true;
        }

        /// <summary>
        /// The caller supplies the wrapping element name; the child names match those Import
        /// checks, including X_Anchor and Y_Anchor.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("FontType", FontType);
            writer.WriteElementString("FontSize", FontSize.ToString());
            // The colour is written only when it is custom; otherwise readers
            // keep their black default.
            if (!IsDefaultColor)
            {
                writer.WriteElementString("TextColor", TextColor.ToXmlString());
            }
            // TextStyle is a flag set, so it is written by its member names, comma separated for
            // combined styles, which ParseXmlStringToTextStyle reads back flag by flag.
            writer.WriteElementString("TextStyle", TextStyle.ToString());
            writer.WriteElementString("Justification", Justification.ToXmlString());
            // Written as the StringValue attribute text so that VAlignmentClass.TryParseString can
            // match it on import.
            writer.WriteElementString("VAlignment", VAlignment.ToXmlString());
            writer.WriteElementString("X_Anchor", XAnchor.ToString());
            writer.WriteElementString("Y_Anchor", YAnchor.ToString());
            writer.WriteElementString("TextRotate", TextRotate.ToString());
            writer.WriteEndElement();
        }
        #endregion XML
    }
}
