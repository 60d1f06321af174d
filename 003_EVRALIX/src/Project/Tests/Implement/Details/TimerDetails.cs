/*
 * Holds a timer action's settings: whether the user can stop it, whether it times out, its
 * interface type, timeout settings, three message IDs and button flags. XML loading is split
 * between two methods. ScanAttributes takes the "Timer_Details" attributes. Import dispatches each
 * child element, reading the nested settings into the existing objects and each message ID through
 * ReadMessageIDAttributes. WriteXml emits the same names, and the binary Write and Read walk the
 * fields in one shared order.
 */
using System;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement.Details
{
    /// <summary>
    /// Container for Timer Details. 
    /// </summary>
    public class TimerDetails : ActionDetails
    {
        static readonly short FILEVER = 100;
        public bool StopByUser { get; set; }
        public bool Timeout { get; set; }
        public InterfaceType InterfaceType { get; set; }
        public TimeoutSettings TimeoutSettings { get; set; } = new TimeoutSettings();
        public string PreMessageID { get; set; } = string.Empty;
        public string StatusMessageID { get; set; } = string.Empty;
        public string PostMessageID { get; set; } = string.Empty;
        public TimerButtons Buttons { get; set; } = new TimerButtons();

        public TimerDetails()
        {
        }

        /// <summary>
        /// Booleans that fail to parse leave the flags unchanged, and unknown attribute names are
        /// ignored.
        /// </summary>
        public override void ScanAttributes(string name, string value)
        {
            if (name.Equals("stop_by_user"))
            {
                bool result = false;
                if (bool.TryParse(value, out result))
                {
                    this.StopByUser = result;
                }
            }
            else if (name.Equals("timeout"))
            {
                bool to = false;
                if (bool.TryParse(value, out to))
                {
                    this.Timeout = to;
                }
            }
            else if (name.Equals("interface_type"))
            {
                // WriteXml writes this attribute as "interface_type".
                this.InterfaceType = InterfaceTypeClass.ParseString(value);
            }
        }

        /// <summary>
        /// The nested settings objects are filled in place, so fields absent from the XML keep
        /// their current values. Each message element contributes only its message_id.
        /// </summary>
        public override bool Import(EVRALIX.Xml.MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Timeout_Settings"))
            {
                 reader.ReadObjectData<Implement.Details.TimeoutSettings>(this.TimeoutSettings, NodeName);
            }
            else if (NodeName.Equals("Pre_Message"))
            {
                this.PreMessageID = ReadMessageIDAttributes(NodeName, reader);
            }
            else if (NodeName.Equals("Status_Message"))
            {
                this.StatusMessageID = ReadMessageIDAttributes(NodeName, reader);
            }
            else if (NodeName.Equals("Post_Message"))
            {
                this.PostMessageID = ReadMessageIDAttributes(NodeName, reader);
            }
            else if (NodeName.Equals("Buttons"))
            {
                reader.ReadObjectData<Implement.Details.TimerButtons>(this.Buttons, NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        public override void WriteXml(XmlWriter writer)
        {
            // TestAction imports timer details from "Timer_Details".
            writer.WriteStartElement("Timer_Details");
            writer.WriteAttributeString("stop_by_user", StopByUser.ToString());
            writer.WriteAttributeString("timeout", Timeout.ToString());
            writer.WriteAttributeString("interface_type", InterfaceType.ToXmlString());
            TimeoutSettings.WriteXml(writer);
            // Each message is written as an empty element that carries only a message_id
            // attribute.
            writer.WriteStartElement("Pre_Message");
            writer.WriteAttributeString("message_id", PreMessageID.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("Status_Message");
            writer.WriteAttributeString("message_id", StatusMessageID.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("Post_Message");
            writer.WriteAttributeString("message_id", PostMessageID.ToString());
            writer.WriteEndElement();
            Buttons.WriteXml(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns the message_id attribute value, or an empty string when the element has no
        /// attributes or lacks that one. Every path moves the reader back to the element and reads
        /// through to its end tag, so the caller continues after this element whichever case
        /// applies.
        /// </summary>
        public string ReadMessageIDAttributes(string NodeName, MlReader reader)
        {
            if (!reader.Reader.HasAttributes)
            {
                //move to start element if nessecary
                if (reader.Reader.NodeType == XmlNodeType.Attribute) reader.Reader.MoveToContent();
                reader.ReadToEndElement(NodeName);
                return string.Empty;
            }
            int cnt = reader.Reader.AttributeCount;
            for( int i=0; i<cnt; i++)
            {
                //scan the attributes until message_id is found
                reader.Reader.MoveToAttribute(i);
                if (reader.Reader.Name == "message_id")
                {
                    //read the value, then move back to the element
                    string a = reader.Reader.Value;
                    if (reader.Reader.NodeType == XmlNodeType.Attribute) reader.Reader.MoveToContent();
                    reader.ReadToEndElement(NodeName);
                    return a;
                }
            }
            //move to start element if nessecary
            if (reader.Reader.NodeType == XmlNodeType.Attribute) reader.Reader.MoveToContent();
            reader.ReadToEndElement(NodeName);
            return string.Empty;
        }

        public override void Read(ProjectReader reader)
        {
            // The version is discarded. TimeoutSettings and Buttons are read into their existing
            // instances in the same position Write gives them.
            reader.ReadInt16();
            this.StopByUser = reader.ReadBoolean();
            this.Timeout = reader.ReadBoolean();
            this.InterfaceType = (InterfaceType)reader.ReadByte();
            reader.ReadClassData<Implement.Details.TimeoutSettings>(this.TimeoutSettings);
            this.PreMessageID =reader.ReadString(); 
            this.StatusMessageID=reader.ReadString(); 
            this.PostMessageID=reader.ReadString(); 
            reader.ReadClassData<Implement.Details.TimerButtons>(this.Buttons);
        }

        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(StopByUser);
            writer.Write(Timeout);
            writer.Write((byte)InterfaceType);
            int nb = writer.WriteObject(this.TimeoutSettings);
            nb += writer.WriteString(this.PreMessageID);
            nb += writer.WriteString(this.StatusMessageID);
            nb += writer.WriteString(this.PostMessageID);
            nb += writer.WriteObject(this.Buttons);
            // The 5 adds 2 for the version, 1 for each of the two flags and 1 for the interface
            // type to the counts reported by the nested writes.
            return nb + 5;
        }
    }
}
