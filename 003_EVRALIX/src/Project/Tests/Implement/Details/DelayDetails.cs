/*
 * Holds the settings of a delay action: the duration and its units, progress-bar and time-display
 * options, an interface type, and the IDs of three messages. XML loading sets the scalar fields
 * from attributes through ScanAttributes. It reads the three messages from child elements through
 * Import and ReadMessageIDAttributes, and WriteXml emits the same shape. Read and Write use a
 * fixed binary layout in which every enum is stored as a single byte.
 */
using System.Globalization;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Tests.Implement.Details
{
    /// <summary>
    /// This action makes the test system delay or wait for the indicated time before executing the next action.
    /// </summary>
    public class DelayDetails : ActionDetails
    {
        public float DelayTime { get; set; } = 0f;

        public UnitsType Units { get; set; } = UnitsType.Seconds;

        public string PreMessageID { get; set; } = string.Empty;
        public string StatusMessageID { get; set; } = string.Empty;
        public string PostMessageID { get; set; } = string.Empty;

        public bool ProgressBar { get; set; } = false;

        public ShowTimeType ShowTime { get; set; } = ShowTimeType.Elapsed;

        private static readonly short FILEVER = 100;

        public InterfaceType InterfaceType { get; set; }

        public DelayDetails()
        {
        }

        #region IXmlReaderScanAttributes Members

        /// <summary>
        /// Attributes that fail to parse leave the current value unchanged.
        /// </summary>
        public override void ScanAttributes(string name, string value)
        {
            // Both spellings are accepted. WriteXml writes "deley_time", so its own output is read
            // back here.
            if (name.Equals("delay_time") || name.Equals("deley_time"))
            {
                float v = 0.0F;
                // The invariant culture is tried first, then the current culture. For example,
                // "1.5" succeeds on the first try, while "1,5" fails it and then gives 1.5 under a
                // culture that uses a comma as the decimal separator.
                if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) || float.TryParse(value, out v))
                {
                    DelayTime = v;
                }
            }
            else if (name.Equals("units"))
            {
                Units = UnitsTypeClass.ParseString(value);
            }
            else if (name.Equals("progress_bar"))
            {
                bool v = false;
                // bool.TryParse ignores case, so the "True"/"False" that WriteXml writes parses
                // back.
                if (bool.TryParse(value, out v))
                {
                    ProgressBar = v;
                }
            }
            else if (name.Equals("show_time"))
            {
                ShowTime = ShowTimeTypeClass.ParseString(value);
            }
            else if (name.Equals("<Ref>") || name.Equals(XmlConvert.EncodeLocalName("<Ref>")))
            {
                InterfaceType = InterfaceTypeClass.ParseString(value);
            }
        }

        #endregion

        #region IXmlReader Members

        /// <summary>
        /// Each of the three message elements goes to ReadMessageIDAttributes. Returning false for
        /// any other name leaves that element to the caller.
        /// </summary>
        public override bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Pre_Message"))
            {
                PreMessageID = ReadMessageIDAttributes(NodeName, reader);
            }
            else if (NodeName.Equals("Status_Message"))
            {
                StatusMessageID = ReadMessageIDAttributes(NodeName, reader);
            }
            else if (NodeName.Equals("Post_Message"))
            {
                PostMessageID = ReadMessageIDAttributes(NodeName, reader);
            }
            else
            {
                return false;
            }

            return true;
        }

        #endregion

        public override void WriteXml(XmlWriter writer)
        {
            // <Delay_Details deley_time="0" units="seconds" progress_bar="true" show_time="elapsed"/>
            writer.WriteStartElement("Delay_Details");
            writer.WriteAttributeString("deley_time", DelayTime.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("units", UnitsTypeClass.ToXmlString(Units));
            // bool.ToString gives "True" or "False", which ScanAttributes parses back.
            writer.WriteAttributeString("progress_bar", ProgressBar.ToString());
            writer.WriteAttributeString("show_time", ShowTimeTypeClass.ToXmlString(ShowTime));
            // XmlWriter rejects "<Ref>" as an attribute name, so the name is written XML-encoded.
            writer.WriteAttributeString(XmlConvert.EncodeLocalName("<Ref>"), InterfaceTypeClass.ToXmlString(this.InterfaceType));

            writer.WriteStartElement("Pre_Message");
            writer.WriteAttributeString("message_id", PreMessageID);
            writer.WriteEndElement(); //Pre

            writer.WriteStartElement("Status_Message");
            writer.WriteAttributeString("message_id", StatusMessageID);
            writer.WriteEndElement(); //Status

            writer.WriteStartElement("Post_Message");
            writer.WriteAttributeString("message_id", PostMessageID);
            writer.WriteEndElement(); //Post

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns the element's message_id attribute, or an empty string when it has none. On
        /// every path it first steps off any attribute node and then reads to the end of NodeName.
        /// This way the caller resumes after the element whatever the result.
        /// </summary>
        public string ReadMessageIDAttributes(string NodeName, MlReader reader)
        {
            XmlReader r = reader.Reader;
            if (!r.HasAttributes)
            {
                // After MoveToAttribute the reader sits on an attribute node, so it is moved back
                // to content before ReadToEndElement is called.
                if (r.NodeType == XmlNodeType.Attribute)
                    r.MoveToContent();

                reader.ReadToEndElement(NodeName);
                return string.Empty;
            }

            int ac = r.AttributeCount;
            for (int k = 0; k < ac; k++)
            {
                r.MoveToAttribute(k);
                if (r.Name == "message_id")
                {
                    string val = r.Value;
                    if (r.NodeType == XmlNodeType.Attribute)
                        r.MoveToContent();

                    reader.ReadToEndElement(NodeName);
                    return val;
                }
            }

            if (r.NodeType == XmlNodeType.Attribute)
                r.MoveToContent();
            reader.ReadToEndElement(NodeName);

            return string.Empty;
        }


        /// <summary>
        /// The fields are read in the same order Write produces them. The enums are cast straight
        /// from bytes without any range check.
        /// </summary>
        public override void Read(ProjectReader reader)
        {
            short fileVer = reader.ReadInt16();

            DelayTime = reader.ReadSingle();
            Units = (UnitsType)reader.ReadByte();
            ProgressBar = reader.ReadBoolean();
            ShowTime = (ShowTimeType)reader.ReadByte();
            InterfaceType = (InterfaceType)reader.ReadByte();

            PreMessageID = reader.ReadString();
            StatusMessageID = reader.ReadString();
            PostMessageID = reader.ReadString();
        }

        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(DelayTime);
            // Units, ShowTime and InterfaceType are each narrowed to one byte, so their values
            // must fit in 0–255 to read back the same.
            writer.Write((byte)Units);
            writer.Write(ProgressBar);
            writer.Write((byte)ShowTime);
            writer.Write((byte)InterfaceType);

            int size = writer.WriteString(PreMessageID);
            size += writer.WriteString(StatusMessageID);
            size += writer.WriteString(PostMessageID);
            // The fixed part is 2 bytes for the version, 4 for the float, and 4 one-byte fields:
            // Units, ProgressBar, ShowTime and InterfaceType. That makes 10 bytes, added to the
            // three string sizes.
            return size + 2 + 4 + 4;
        }
    }
}
