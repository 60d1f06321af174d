/*
 * Name and version pair of a tool, with a dirty flag that is raised whenever either text changes
 * and announced through UpdateStateChanged. Both binary forms share one layout, a version word
 * followed by the two strings. Reading and XML import both fill the fields through their setters,
 * so loading different values also marks the tool as needing an update.
 */
using System;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Types
{
    public sealed class Tool : IDSISerializer, IDSIEmbeddedSerializer, IXmlReader
    {
        #region Fields

        private static readonly Int16 FILEVER = 100;
        private static readonly Int16 EmbeddedFILEVER = 100;

        private string name = String.Empty;

        private string version = String.Empty;
        private bool updateRequired = false;

        public event EventHandler UpdateStateChanged;

        /// <summary>
        /// Raised only from the UpdateRequired setter, and only when the flag actually changes
        /// value.
        /// </summary>
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
            {
                UpdateStateChanged(this, e);
            }
        }
        #endregion

        #region Properties

        public string Name
        {
            get { return name; }
            set
            {
                // Assigning the same text leaves the flag alone; any different text, null
                // included, sets UpdateRequired.
                if (name != value)
                {
                    name = value;
                    UpdateRequired = true;
                }
            }
        }

        public string Version
        {
            get { return version; }
            set
            {
                if (version != value)
                {
                    version = value;
                    UpdateRequired = true;
                }
            }
        }

        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        public void ResetUpdateRequired()
            {
            // Clears the field directly, so unlike setting UpdateRequired to false, this reset
            // raises no UpdateStateChanged.
            updateRequired = false;
            }
        #endregion

        #region Constructors

        public Tool()
        {
            Initialize();
        }

        public void Initialize()
        {
            Name = String.Empty;
            Version = String.Empty;
            // Cleared after the setters, because setting a non-empty Name or Version back to empty
            // would have marked the tool dirty; this direct write raises no event.
            updateRequired = false;
        }

        public Tool(string Name, string Version)
        {
            this.Name = Name;
            this.Version = Version;
            // New tools built this way start dirty whatever the arguments were, including when
            // both are empty.
            this.updateRequired = true;
        }

        #endregion

        #region File Serialization

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            Name = reader.ReadString();
            Version = reader.ReadString();
        }

        public Int32 Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            Int32 length = writer.WriteString(Name);
            length += writer.WriteString(Version);
            // Two bytes for the version word plus the counts returned for both strings.
            return 2 + length;
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
            {
            reader.ReadInt16();
            Name = reader.ReadString();
            Version = reader.ReadString();
            }

        public Int32 WriteEmbeddedFormat(ProjectWriter writer)
            {
            writer.Write(EmbeddedFILEVER);
            Int32 length = writer.WriteString(Name);
            length += writer.WriteString(Version);
            return 2 + length;
            }

        #endregion

        #region Convert methods

        public void WriteXml(System.Xml.XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteAttributeString("Name", Name);
            // The Version attribute is left out when empty or null, while Name is always written.
            if (!String.IsNullOrEmpty(Version))
                writer.WriteAttributeString("Version", Version);
            writer.WriteEndElement(); // Tool
        }

        public bool HasData
        {
            // Reads the fields rather than the properties; a tool with either text non-empty
            // counts as having data.
            get { return ((!String.IsNullOrEmpty(name)) || (!String.IsNullOrEmpty(version))); }
        }

        #endregion
        public bool Import(MlReader reader, string NodeName)
            {
            if (NodeName.Equals("Name"))
                {
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                }
            else if (NodeName.Equals("Version"))
                {
                Version = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                }
            else
                {
                // Unrecognised node names return false so the caller can deal with them; Name and
                // Version nodes with no text become empty strings.
                return false;
                }
            return true;
            }
        }
}
