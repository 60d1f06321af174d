/*
 * Describes one edit as a position range, an edit kind and detail text, and tracks whether it has
 * unsaved changes. Property setters raise UpdateRequired only when a value actually changes, and
 * UpdateRequired raises UpdateStateChanged only when its own value flips. Read, Initialize,
 * ResetUpdateRequired and Import assign fields directly, so they change state without raising
 * either. Binary Read and Write must keep the same field order, while XML uses WriteXml and the
 * explicitly implemented Import.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace EVRALIX.Project.Instructions
{
    /// <summary>
    /// Supporting Class for Instructions and Redlines
    /// </summary>
    public sealed class Redline : IDSISerializer, IXmlReader
    {
        private static readonly Int16 FILEVER = 100;
        #region Member Variables

        private int startPosition;
        private int endPosition;
        private EditType editType;
        private bool updateRequired = false;
        private string detail = string.Empty;

        #endregion Member Variables

        #region Public Properties

        public int StartPosition { get { return startPosition; } set { if (startPosition != value) { startPosition = value; UpdateRequired = true; } } }
        public int EndPosition { get { return endPosition; } set { if (endPosition != value) { endPosition = value; UpdateRequired = true; } } }
        public EditType EditType { get { return editType; } set { if (editType != value) { editType = value; UpdateRequired = true; } } }
        public string Detail { get { return this.detail; } set { if (this.detail != value) { this.detail = value; UpdateRequired = true; } } }
        /// <summary>
        /// Setting true twice raises the event once, and setting it back to false raises it again.
        /// </summary>
        public bool UpdateRequired { get { return updateRequired; } set { if (updateRequired != value) { updateRequired = value; OnUpdateStateChanged(EventArgs.Empty); } } }
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion Public Properties

        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }
        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Redline()
            : base()
        {
            Initialize();
        }

        /// <summary>
        /// Initialize any owned types
        /// </summary>
        public void Initialize()
        {
            startPosition = 0;
            endPosition = 0;
            editType = EditType.Unspecified;
            detail = string.Empty;
            updateRequired = false;
        }

        #endregion Constructor

        #region Methods
        public void Read(ProjectReader reader)
        {
            Int16 fileVer = reader.ReadInt16();
            // Field order mirrors Write: version, start, end, edit kind, detail.
            startPosition = reader.ReadInt32();
            endPosition = reader.ReadInt32();
            // The edit kind is stored as one byte, so EditType values must fit in 0–255 to
            // round-trip through Write.
            editType = (EditType)reader.ReadByte();
            detail = reader.ReadString();
        }

        public int Write(ProjectWriter writer)
        {
            int pos = 0;

            writer.Write(FILEVER);
            writer.Write(startPosition);
            writer.Write(endPosition);
            writer.Write((Byte)editType);
            pos += writer.WriteString(Detail);

            // Byte count is 2 for the version, 8 for two Int32 positions and 1 for the edit kind,
            // plus what WriteString reports for the detail.
            return 2 + 8 + 1 + pos;
        }
        #endregion Methods
        public override string ToString()
        {
            // Shows the detail's length, not its text: Unspecified with a 5-character detail gives
            // "Unspecified: 5", and an empty detail gives just the kind name.
            return this.EditType.ToString() + (Detail.Length > 0 ? ": " + Detail.Length.ToString() : string.Empty);
        }

        /// <summary>
        /// Explicit interface member, so it is reached only through an IXmlReader reference.
        /// Returning false leaves unknown nodes to the caller.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("StartPosition"))
            {
                startPosition = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("EndPosition"))
            {
                endPosition = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("EditType"))
            {
                // Missing text becomes empty before parsing, and text with no matching XML name
                // yields Unspecified.
                this.editType = EditTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("Detail"))
            {
                detail = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Redline");
            writer.WriteElementString("StartPosition", startPosition.ToString());
            writer.WriteElementString("EndPosition", endPosition.ToString());
            // Writes the attribute text rather than the enum name, so ParseString can read it
            // back.
            writer.WriteElementString("EditType", editType.ToXmlString());
            writer.WriteElementString("Detail", detail);
            writer.WriteEndElement();
        }
    }
}
