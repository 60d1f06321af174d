/*
 * Describes a popup message icon by its kind, its size and an optional file. It is read from XML
 * attributes through ScanAttributes and written back by WriteXml under an element name the caller
 * chooses. Read and Write use a binary layout of a version short, the icon as Int16, the file
 * string and the size as Int16.
 */
using EVRALIX.Serialization;
using EVRALIX.Workbench.PopupMessages;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Tests.Implement.Details
{
    /// <summary>
    /// Message box icon for dialog popup messages (Alert, Information, etc.)
    /// </summary>
    public class MessageBoxIcon : IDSISerializer, IXmlReaderScanAttributes
    {
        public MessageIcon Icon { get; set; } = MessageIcon.Error;
        public string File { get; set; } = string.Empty;
        public IconSize Size { get; set; } = IconSize.Size24X24;

        public MessageBoxIcon()
        {
        }

        #region IXmlReaderScanAttributes Members

        /// <summary>
        /// Unknown attribute names are ignored, so the defaults stay in place: an Error icon, a
        /// 24x24 size and an empty file.
        /// </summary>
        public void ScanAttributes(string name, string value)
        {
            /*
                 <Icon_Text type="Error" size="24x24" file="" />
            */
            if (name.Equals("type"))
            {
                Icon = MessageIconClass.ParseString(value);
            }
            else if (name.Equals("size"))
            {
                Size = IconSizeClass.ParseString(value);
            }
            else if (name.Equals("file"))
            {
                File = value;
            }
        }

        #endregion

        #region IXmlReader Members

        /// <summary>
        /// The icon has no child elements, so every child is refused.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// The element is named NodeName. The type value is written in lower case.
        /// </summary>
        public void WriteXml(XmlWriter writer, string NodeName)
        {
            writer.WriteStartElement(NodeName);

            writer.WriteAttributeString("type", this.Icon.ToXmlString().ToLower());
            writer.WriteAttributeString("size", this.Size.ToXmlString());
            writer.WriteAttributeString("file", this.File);
            writer.WriteEndElement();
        }

        #region IDSIReader Members

        public void Read(ProjectReader reader)
        {
            short fileVer = reader.ReadInt16();

            // The order is icon, file, size, which matches Write. The two enums are stored as
            // Int16, not as single bytes.
            Icon = (MessageIcon)reader.ReadInt16();
            File = reader.ReadString();
            Size = (IconSize)reader.ReadInt16();
        }

        #endregion

        #region IDSIWriter Members
        private static readonly short FILEVER = 100;
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            writer.Write((Int16)Icon);
            int size = writer.WriteString(File);
            writer.Write((Int16)Size);

            // Fixed bytes: 2 for the version and 2 each for the Icon and Size shorts, so 6 in all,
            // plus what WriteString reports for File.
            return size + 2 + 2 + 2;
        }

        #endregion
    }
}
