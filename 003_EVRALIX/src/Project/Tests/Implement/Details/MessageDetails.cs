/*
 * Describes a message box shown by a test action: interface type, width, caption and message
 * parts, and a list of button labels. XML loading goes through ScanAttributes for the element's
 * attributes and through Import for each child element, and WriteXml writes the same names back.
 * The binary stream is written by Write and read back by Read in the same field order. Convert
 * builds a popup Message from these settings for a given message set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Workbench.PopupMessages;
using EVRALIX.Xml;
using SkiaSharp;

namespace EVRALIX.Project.Tests.Implement.Details
{
    /// <summary>
    /// Container for Message Box Display Details.  
    /// ` </summary>
    public class MessageDetails : ActionDetails
    {
        static readonly short FILEVER = 100;
        public InterfaceType InterfaceType { get; set; }
        public int Width { get; set; }
        public MessageBoxText Caption { get; set; } = new MessageBoxText();
        public MessageBoxText Message { get; set; } = new MessageBoxText();
        /// <summary>
        /// Button labels in order. Read and Import both append, so the list is not cleared before
        /// loading.
        /// </summary>
        public List<string> Buttons { get; private set; } = new List<string>(); 

        public MessageDetails()
        {
        }

        public override void ScanAttributes(string name, string value)
        {
            // The attribute name "<Ref>", literal or XML-encoded, holds the interface type.
            if (name.Equals("<Ref>") || name.Equals(XmlConvert.EncodeLocalName("<Ref>")))
            {
                this.InterfaceType = InterfaceTypeClass.ParseString(value);
            }
            else if( name.Equals("width"))
            {
                // A width that is not a valid integer leaves the current width.
                if (int.TryParse(value, out int iWidth)) Width = iWidth;
            }
        }

        /// <summary>
        /// Caption and Message are filled in place, not replaced, so values absent from the XML
        /// keep their current settings. Each Button element adds one label, or an empty one if it
        /// has no text.
        /// </summary>
        public override bool Import(EVRALIX.Xml.MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Caption"))
            {
                reader.ReadObjectData<MessageBoxText>(Caption, NodeName);
            }
            else if (NodeName.Equals("Message"))
            {
                reader.ReadObjectData<MessageBoxText>(Message, NodeName);
            }
            else if (NodeName.Equals("Button"))
            {
                Buttons.Add(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
            {
                return false;
            }
            return true;
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Message_Details");
            // XmlWriter rejects "<Ref>" as an attribute name, because '<' is not a valid name
            // character, so the name is written XML-encoded.
            writer.WriteAttributeString(XmlConvert.EncodeLocalName("<Ref>"), this.InterfaceType.ToXmlString());
            writer.WriteAttributeString("width", Width.ToString());
            Caption.WriteXml(writer, "Caption");
            Message.WriteXml(writer, "Message");
            foreach (String b in Buttons) writer.WriteElementString("Button", b);
            writer.WriteEndElement();
        }

        public override void Read(ProjectReader reader)
        {
            // The version is discarded. The button count comes before the labels, and a count of
            // zero adds nothing.
            reader.ReadInt16();
            this.InterfaceType = (InterfaceType)reader.ReadByte();
            Width = reader.ReadInt32();
            Caption.Read(reader);
            Message.Read(reader);
            int n = reader.ReadInt32();
            for (int i = 0; i < n; i++) Buttons.Add(reader.ReadString());
        }

        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write((byte)this.InterfaceType);
            writer.Write(Width);
            // The 11 counts 2 for the version, 1 for the interface type, 4 for the width and 4 for
            // the button count. The two parts and the labels add whatever their writers report.
            int nb = 11;
            nb += Caption.Write(writer);
            nb += Message.Write(writer);
            var n = Buttons.Count;
            writer.Write(n);
            foreach (string s in Buttons)
            {
                nb += writer.WriteString(s);
            }
            return nb;
        }

        /// <summary>
        /// Copies the caption and message settings into a popup Message and tags it with the set's
        /// ID. Avalonia colours are split into components for SKColor in the same red, green, blue,
        /// alpha order. Only the message part's icon is used; when it is null the icon is None,
        /// with no file and a 16x16 size. Buttons and InterfaceType are not copied.
        /// </summary>
        public Message Convert(MessageSet messageSet)
        {
            Message message = new Message();
            message.CaptionBackgroundColor = new SKColor(Caption.BackgroundColor.R, Caption.BackgroundColor.G, Caption.BackgroundColor.B, Caption.BackgroundColor.A);
            message.CaptionFontName = Caption.FontName;
            message.CaptionFontSize = Caption.FontSize;
            message.CaptionJustification = Caption.Justification;
            message.CaptionText = Caption.Text;
            message.CaptionTextColor = new SKColor(Caption.TextColor.R, Caption.TextColor.G, Caption.TextColor.B, Caption.TextColor.A);
            message.DisplayStyle = EVRALIX.Workbench.PopupMessages.MessageDisplayStyle.CaptionAndText;
            message.FitWidth = false;
            message.OverallWidth = Width;
            message.Icon = Message.Icon?.Icon ?? MessageIcon.None;
            message.IconFile = Message.Icon?.File ?? string.Empty;
            message.IconSize = Message.Icon?.Size ?? IconSize.Size16X16;
            message.MessageBackgroundColor = new SKColor(Message.BackgroundColor.R, Message.BackgroundColor.G, Message.BackgroundColor.B, Message.BackgroundColor.A);
            message.MessageFontName = Message.FontName;
            message.MessageFontSize = Message.FontSize;
            message.MessageJustification = Message.Justification;
            message.MessageSetID = messageSet.ID;
            message.MessageText = Message.Text;
            message.MessageTextColor = new SKColor(Message.TextColor.R, Message.TextColor.G, Message.TextColor.B, Message.TextColor.A);
            return message;
        }
    }
}
