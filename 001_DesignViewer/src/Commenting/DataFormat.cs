using EVRALIX.Serialization;
using EVRALIX.Xml;


namespace DesignViewer.Commenting
{
    /// <summary>
    /// Name and version of the source data used to create the comment.
    /// </summary>
    public sealed class DataFormat : IDSISerializer, IXmlReaderPreProcess
    {
        /// <summary>
        /// Written as a 2-byte prefix in the binary project format. Read consumes it without
        /// checking it.
        /// </summary>
        private static readonly short FILEVER = 100;

        /// <summary>
        /// Set when any property changes value. Used to decide whether the project needs saving.
        /// </summary>
        private bool updateRequired = false;

        /// <summary>
        /// Event is fired any time the UpdateRequired property changes.
        /// </summary>
        public event EventHandler UpdateStateChanged;

        /// <summary>
        /// The UpdateStateChanged event<see cref="P:D:EventHandler"/> handler.
        /// </summary>
        /// <param name="e">the event</param> 
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }


        /// <summary>
        /// The name of the software that created the source data.
        /// </summary>
        public string Name
        { 
            get => name; 
            set 
            {
                // Assigning an equal value leaves the change flag untouched. This also suppresses
                // the event.
                if (name != value)
                {
                    name = value;
                    UpdateRequired = true;
                }
            }
        }


        private string name = string.Empty;

        /// <summary>
        /// The version or release information for the source data's software
        /// </summary>
        public string Version
        {
            get => version;
            set 
            {
                if (version != value)
                {
                    version = value;
                    UpdateRequired = true;
                }
            }
        }
        private string version = string.Empty;

        /// <summary>
        /// The tool name and version of the tool that generated this source data.
        /// </summary>
        public string ConversionTool
        {
            get => conversionTool;
            set
            {
                if (conversionTool != value)
                {
                    conversionTool = value;
                    UpdateRequired = true;
                }
            }
        }
        private string conversionTool = string.Empty;


        public bool UpdateRequired
        {
            get 
            { 
                return updateRequired; 
            }
            set
            {
                // The event fires only on a real transition of the flag, in either direction.
                if(updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            } 
        }

        /// <summary>
        /// Resets the UpdateRequired value to false without firing an event or checking to see
        /// if the value was true or false.
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Writes the field directly so no UpdateStateChanged event fires. Intended for use
            // after a save.
            updateRequired = false;
        }


        public DataFormat() { }

        public DataFormat(string Name, string Version, string conversionTool)
        {
            this.Name = Name;
            this.Version = Version;
            this.ConversionTool = conversionTool;
            // The setters above already raise the flag. This assignment guarantees it is true even
            // if every argument equalled the empty default.
            updateRequired = true;
        }

        /// <summary>
        /// Method for reading the IDSISerializer class
        /// </summary>
        /// <param name="reader"></param>
        public void Read(ProjectReader reader)
        {
            // The leading version short is read and discarded.
            reader.ReadInt16();
            // Assigns the fields directly, so loading from a project never marks the data as
            // changed or fires the event.
            name = reader.ReadString();
            version = reader.ReadString();
            conversionTool = reader.ReadString();
        }

        /// <summary>
        /// Method for writing the IDSISerializer class
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public int Write(ProjectWriter writer)
        {
            // The write order must match Read: version short, name, version, conversion tool.
            writer.Write(FILEVER);
            int size = writer.WriteString(name);
            size += writer.WriteString(version);
            size += writer.WriteString(conversionTool);
            // Adds 2 for the Int16 version prefix to the sizes of the three strings.
            return size + 2;
        }

        /// <summary>
        /// Method for writing this class out as Xml
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="localName"></param>
        public void WriteXml(System.Xml.XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            // Name is always written, even when empty. Version and ConversionTool are omitted when
            // empty.
            writer.WriteAttributeString("Name", name);
            if (!string.IsNullOrEmpty(version))
                writer.WriteAttributeString("Version", version);
            if (!string.IsNullOrEmpty(conversionTool))
                writer.WriteAttributeString("ConversionTool", conversionTool);
            writer.WriteEndElement();
        }

        /// <summary>
        /// True when a name or a version is set.
        /// </summary>
        public bool HasData => !string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(version);


        /// <summary>
        /// Method for *reading* the IXmlReader class
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="NodeName"></param>
        /// <returns></returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // DataFormat has no child nodes. All of its data is in attributes.
            return false;
        }

        public void InitializeReader(MlReader reader)
        {
            // Goes through the property setters, so values read from XML that differ from the
            // current ones set UpdateRequired and may fire the event.
            Name = reader.ReadAttributeTextValue("Name");
            Version = reader.ReadAttributeTextValue("Version");
            ConversionTool = reader.ReadAttributeTextValue("ConversionTool");
        }
    }
}
