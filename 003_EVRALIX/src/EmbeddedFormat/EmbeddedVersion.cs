using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Workbench;
using EVRALIX.Xml;
using System.ComponentModel;
using System.Reflection;
using System.Xml;

namespace EVRALIX.EmbeddedFormat
{
    /// <summary>
    /// Class used to define Embedded Format Version
    /// </summary>
    public class EmbeddedVersion : EVRALIX.Serialization.IDSISerializer, EVRALIX.Xml.IXmlReader, IDisposable, IDSIEmbeddedSerializer
    {
        /// <summary> Event to notify the UI that the object has been updated </summary>
        public event EventHandler UpdateStateChanged;
        /// <summary> The file version</summary>
        private static readonly short FILEVER = 100;
        /// <summary> The embedded file version</summary>
        private static readonly short EmbeddedFILEVER = 100;
        /// <summary> Contains the name of the diagnostic </summary>
        private string _name;
        /// <summary> Contains the text string of the publication revision</summary>
        private string _revision;
        /// <summary> Contains the date of the publication</summary>
        private DateTime _date;
        /// <summary> Contains the name of the publisher</summary>
        private string _publisher;
        /// <summary> Contains the tool (name and revision)</summary>
        private Tool _publishTool;
        /// <summary> Contains any additional comments</summary>
        private string _comment;


        /// <summary>
        /// Raise the update state changed event
        /// </summary>
        /// <param name="e"></param>
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
                UpdateStateChanged(this, e);
        }

        /// <summary>
        /// Submit the first time that the update required state becomes true.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Object_UpdateStateChanged(object sender, EventArgs e)
        {
            // Attached to the publish tool by the PublishTool setter, so any change to the tool
            // marks this version dirty.
            UpdateRequired = true;
        }

        /// <summary> Get or set the The version name</summary>		
        [DefaultValue(null)]
        public string Name
        {
            get { return _name; }
            set
            {
                // Only an actual change marks the version dirty.
                if (_name != value)
                {
                    _name = value;
                    UpdateRequired = true;
                }
            }
        }
        /// <summary> Gets or sets the Revision field.</summary>		
        [DefaultValue(null)]
        public string Revision
        {
            get { return _revision; }
            set
            {
                if (_revision != value)
                {
                    _revision = value;
                    UpdateRequired = true;
                }
            }
        }
        /// <summary> Gets or sets the Date field.</summary>		
        [DefaultValue(null)]
        public DateTime Date
        {
            get { return _date; }
            set
            {
                if (_date != value)
                {
                    _date = value;
                    UpdateRequired = true;
                }
            }
        }


        /// <summary> Gets or sets the publisher of the change</summary>		
        [DefaultValue(null)]
        public string Publisher
        {
            get { return _publisher; }
            set
            {
                if (_publisher != value)
                {
                    _publisher = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary> Gets or sets the Publish Tool field.</summary>		
        [DefaultValue(null)]
        public Tool PublishTool
        {
            get { return _publishTool; }
            set
            {
                // Detach from the old tool before replacing it, so it can no longer mark this
                // version dirty. The new tool is attached only when non-null.
                if (_publishTool != value)
                {
                    if (_publishTool != null)
                    {
                        _publishTool.UpdateStateChanged -= new EventHandler(Object_UpdateStateChanged);
                    }
                    _publishTool = value;
                    UpdateRequired = true;
                    if (_publishTool != null)
                    {
                        _publishTool.UpdateStateChanged += new EventHandler(Object_UpdateStateChanged);
                    }
                }
            }
        }

        /// <summary> Gets or sets the Comment field.</summary>		
        [DefaultValue("")]
        public string Comment
        {
            get { return _comment; }
            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary> Gets or sets a value indicating whether notifies us of a possible change in the state of dirtiness for this exercises.</summary>
        public bool UpdateRequired
        {
            get{ return updateRequired; }
            set
            {
                // Raises UpdateStateChanged only when the flag actually changes, so repeated edits
                // notify once until the flag is cleared.
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the update required flag to false.
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Clears the flag without raising UpdateStateChanged and also clears the publish
            // tool's flag. It requires a non-null publish tool.
            updateRequired = false;
            _publishTool.ResetUpdateRequired();
        }

        /// <summary> The dirty state of the object the object is either clean - no need to save, or dirty - needs to be saved</summary>
        protected bool updateRequired;

        /// <summary>Determines whether we need to get the title. </summary>
        ///
        /// <returns>The title. </returns>
        public static String AssemblyTitle
        {
            get
            {
                // The title comes from the AssemblyTitleAttribute of the assembly containing this
                // code. An absent or empty title falls back to that assembly's file name without
                // extension.
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
            }
        }


        /// <summary>Returns the version of the assembly. </summary>
        /// <returns>The asembly version. </returns>
        public static String AssemblyVersion
        {
            get
            {
                // Empty string when the assembly name carries no version.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;
            }
        }

        /// <summary> Initializes a new instance of the EmbeddedVersion class.</summary>
        public EmbeddedVersion()
        {
            _name = string.Empty;
            // Local time, not UTC.
            _date = DateTime.Now;
            _revision = string.Empty;
            _publisher = string.Empty;
            _publishTool = new Tool();
            _publishTool.UpdateStateChanged += new EventHandler(Object_UpdateStateChanged);
            _comment = string.Empty;
        }

        /// <summary> Initializes a new instance of the EmbeddedVersion class.</summary>
        public EmbeddedVersion(WorkbenchDiagnostic diagnostic, string publishingTool, string publishingRevision)
        {
            _name = string.Empty;
            _date = DateTime.Now;
            // A new version starts at revision "N/C". The name becomes the diagnostic name, a
            // space and the revision, e.g. "Pump N/C".
            _revision = "N/C";
            // The publisher is taken from the parent project only when both the parent item and
            // its project exist; otherwise it is empty.
            if (diagnostic.ParentItem != null && diagnostic.ParentItem.ParentProject != null)
            {
                _publisher = diagnostic.ParentItem.ParentProject.Publisher.Name;
            }
            else
            {
                _publisher = string.Empty;
            }
            _publishTool = new Tool(publishingTool, publishingRevision);
            _publishTool.UpdateStateChanged += new EventHandler(Object_UpdateStateChanged);
            _comment = string.Empty;
            _name = diagnostic.Name + " " + _revision;
        }

        /// <summary> Initializes a new instance of the EmbeddedVersion class based on an older configuration.</summary>
        public EmbeddedVersion(WorkbenchDiagnostic diagnostic, EmbeddedVersion olderRevision, string publishingTool, string publishingRevision)
        {
            _name = olderRevision._name;
            _date = DateTime.Now;
            // "N/C" is followed by "A"; later revisions come from StringUtil.Increment. The
            // publisher carries over from the older version, the tool comes from the arguments,
            // and the comment starts empty.
            if (olderRevision._revision == "N/C")
                _revision = "A";
            else
                _revision = StringUtil.Increment(olderRevision.Revision, IncrementMode.Alpha);
            _publisher = olderRevision._publisher;
            _publishTool = new Tool(publishingTool, publishingRevision);
            _publishTool.UpdateStateChanged += new EventHandler(Object_UpdateStateChanged);
            _publisher = olderRevision._publisher;
            _comment = string.Empty;
            // The name is rebuilt from the current diagnostic name and the new revision, e.g.
            // "Pump A".
            _name = diagnostic.Name + " " + _revision;
        }

        ///<summary> Dispose of all unmanaged resources here.</summary> 
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        ///<summary> Dispose of all unmanaged resources here.</summary> 
        ///<param name="disposing">true if we are processing disposing data (vs. deconstruction)</param> 
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= del;
                    }
                }
            }
        }

        /// <summary> Read the object data from a binary reader.</summary>
        /// <param name="reader">the binary reader to read data from.</param>
        public virtual void Read(ProjectReader reader)
        {
            // The version short is read and discarded. The field order must stay identical to
            // Write.
            reader.ReadInt16();
            
            _name = reader.ReadString();
            _revision = reader.ReadString();
            _date = reader.ReadDateTime();
            _publisher = reader.ReadString();
            reader.ReadClassData(_publishTool);
            _comment = reader.ReadString();
        }

        /// <summary>Read the object data from a binary reader.
        /// EVRALIX_SUBSTITUTES
        /// </summary>
        /// <param name="reader">the binary reader to read data from.</param>
        public virtual void ReadEmbeddedFormat(ProjectReader reader)
        {
            // Field order mirrors WriteEmbeddedFormat. It differs from Read only in reading the
            // tool in its embedded form.
            short fileVersion = reader.ReadInt16();
            _name = reader.ReadString();
            _revision = reader.ReadString();
            _date = reader.ReadDateTime();
            _publisher = reader.ReadString();
            reader.ReadEmbeddedClassData(_publishTool);
            _comment = reader.ReadString();
        }

        /// <summary>Write the object data to a binary writer.</summary>
        /// <param name="writer">the binary writer to write data to.</param>
        /// <returns> The number of bytes written.</returns>
        public virtual int Write(ProjectWriter writer)
        {
            // Order is version, name, revision, date, publisher, tool, comment; Read expects
            // exactly this sequence.
            writer.Write(FILEVER);
            int b = writer.WriteString(_name);
            b += writer.WriteString(_revision);
            writer.Write(_date);
            b += writer.WriteString(_publisher);
            b += writer.WriteObject(_publishTool);
            b += writer.WriteString(_comment);
            // The 10 covers the two writes not added to b: the 2-byte version short and the date.
            return 10 + b;
        }

        /// <summary>Write the object data to a binary writer.
        /// EVRALIX_SUBSTITUTES</summary>
        /// <param name="writer">the binary writer to write data to.</param>
        /// <returns> The number of bytes written.</returns>
        public virtual int WriteEmbeddedFormat(ProjectWriter writer)
        {
            // Same order as Write, with the tool written in its embedded form.
            writer.Write(EmbeddedFILEVER);
            int b = writer.WriteString(_name);
            b += writer.WriteString(_revision);
            writer.Write(_date);
            b += writer.WriteString(_publisher);
            b += writer.WriteEmbeddedObject(_publishTool);
            b += writer.WriteString( _comment);
            return 10 + b;
        }

        /// <summary> Process the Embedded Specific xml formatted  data for this object.</summary>
        /// <remarks>Each class must read its own data from the document and not mess with the reader's location in the document.</remarks>
        /// <param name="reader">the reader used to read from the data.</param>
        /// <param name="NodeName">The name of the node that contains the xml formatted data for this object.</param>
        /// <returns>Returns true if the node was identified as belonging to this EmbeddedVersion class; invalid otherwise.</returns>
        public virtual bool Import(MlReader reader, string NodeName)
        {
            // Node names must match those WriteXml writes. Fields are assigned directly, so
            // importing does not mark the version dirty.
            if (NodeName.Equals("Name"))
                _name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Revision"))
                _revision = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Date"))
                _date = reader.ReadDateNodeValue(NodeName);
            else if (NodeName.Equals("Publisher"))
                _publisher = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("PublishTool"))
            {
                // A null result keeps the current tool, so an unreadable PublishTool node leaves
                // the existing tool in place. The field is set directly, bypassing the setter, so
                // importing does not mark the version dirty.
                Tool readTool = reader.ReadClassData<Tool>(NodeName);
                if (readTool != null)
                {
                    if (_publishTool != null)
                        _publishTool.UpdateStateChanged -= new EventHandler(Object_UpdateStateChanged);
                    _publishTool = readTool;
                    _publishTool.UpdateStateChanged += new EventHandler(Object_UpdateStateChanged);
                }
            }
            else if (NodeName.Equals("Comment"))
                _comment = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else
                return false;
            return true;
        }

        /// <summary> Write the object's data as Xml through an XmlWriter.</summary>
        /// <param name="writer">XML writer to write this class to</param>
        /// <param name="localName">The name of the XML element that this object will be written to.</param>
        public virtual void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("Name", _name);
            writer.WriteElementString("Revision", _revision);
            // 24-hour time to the second. Fractions of a second and any time zone are dropped,
            // e.g. 2:05:09.750 PM becomes "14:05:09".
            writer.WriteElementString("Date", string.Format("{0:yyyy-MM-dd HH:mm:ss}", _date));
            writer.WriteElementString("Publisher", _publisher);
            // The tool element is omitted when the tool is null or has no name. Importing such XML
            // keeps the tool the constructor created.
            if (_publishTool != null && _publishTool.Name != null && _publishTool.Name.Length > 0)
                _publishTool.WriteXml(writer, "PublishTool");
            // Blank or whitespace-only comments are omitted. Importing then leaves Comment at its
            // constructor value, empty.
            if (!string.IsNullOrWhiteSpace(_comment))
                writer.WriteElementString("Comment", _comment);
            writer.WriteEndElement();
        }
    }
}
