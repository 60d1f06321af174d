using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.EmbeddedFormat
{
    /// <summary>
    /// Class used to define Embedded Format Diagnostic Configuration
    /// </summary>
    public class EmbeddedDiagnosticConfiguration : IXmlReader, IDisposable, IDSIEmbeddedSerializer
    {
        /// <summary>
        /// Delegate that will be called to handle the UpdateStateChanged event.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        /// <summary>
        /// Configuration file version
        /// </summary>
        private static readonly short EmbeddedFILEVER = 100;

        /// <summary>
        /// Storage variable for the data format strings
        /// </summary>
        private string _dateFormat;

        /// <summary>
        /// Storage variable for the diagnostic context attribute; attribute assigned within diagnostic from which context information is gathered
        /// </summary>
        private string _contextAttribute;

        /// <summary>
        /// Storage variable for context delimiter; used to delimit the context for multi-attribute tests
        /// </summary>
        private string _contextDelimiter;

        /// <summary>
        /// Storage variable for the test context attribute; attribute in the test folder used to supplement the 
        /// context information when scenarios/options are not present in diagnostic files
        /// </summary>
        private string _testContextAttribute;

        /// <summary>
        /// Storage variable for the test code attribute; attribute that stores the tests code/ID
        /// </summary>
        private string _testCodeAttribute;

        /// <summary>
        /// Storage variable for the fault code attribute; attribute that stores the fault group code/ID
        /// </summary>
        private string _faultCodeAttribute;

        /// <summary>
        /// Storage variable for the test procedure attribute; attribute that stores the test steps
        /// </summary>
        private string _testProcedureAttribute;

        /// <summary>
        /// Storage variable for the repair instructions attribute
        /// </summary>
        private string _repairInstructionsAttribute;

        /// <summary>
        /// Storage variable for the output directory; contains the fully qualified directory in which the configuration file and debug view will be written.
        /// </summary>
        private string _publishLocation;

        /// <summary>
        /// Storage object to hold the <see cref="EmbeddedVersion"/> objects that make up the publication version number
        /// </summary>
        private readonly EmbeddedVersionCollection _versions;

        /// <summary>
        /// Storage object for comments for a particular version of a publication
        /// </summary>
        private string _comments;

        /// <summary>
        /// Keeps track of the dirty state of the object; true means the file needs to be saved.
        /// </summary>
        private bool _updateRequired;

        /// <summary>
        /// Set once the publish location already carries its subdirectory, either through
        /// SetSubdirectory or by loading PublishLocation from XML. This keeps those paths from
        /// prefixing the location a second time.
        /// </summary>
        private bool _subdirectorySet;

        /// <summary>
        /// Event handler for the parent object
        /// </summary>
        /// <param name="e"></param>
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Gets or sets the date format string used for formatting the output of date fields
        /// </summary>
        public string DateFormat
        {
            get { return _dateFormat; }
            set
            {
                // Assigning an equal value (ordinal string comparison) returns early, so it
                // neither marks the object dirty nor raises UpdateStateChanged.
                if (_dateFormat == value)
                    return;
                _dateFormat = value;
                // Goes through the UpdateRequired setter, which raises UpdateStateChanged on every
                // assignment, even when the object was already dirty.
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the context attribute name. The context attribute is the attribute used to gather attribute (usually scenario) information.
        /// </summary>
        public string ContextAttribute
        {
            get { return _contextAttribute; }
            set
            {
                if (_contextAttribute == value)
                    return;
                _contextAttribute = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the context delimiter string. The context delimiter delimits multiple attribute fields and is placed between the attributes
        /// and directly before the value of the attribute
        /// 
        /// Example (default delimiter):  Scenario:Sonar
        /// </summary>
        public string ContextDelimiter
        {
            get { return _contextDelimiter; }
            set
            {
                if (_contextDelimiter == value)
                    return;
                _contextDelimiter = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the test context attribute string.  This is the attribute (often on the test itself) that gathers context information if no context information is located in the diagnostics.
        /// </summary>
        public string TestContextAttribute
        {
            get { return _testContextAttribute; }
            set
            {
                if (_testContextAttribute == value)
                    return;
                _testContextAttribute = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the test code attribute name.  This is the attribute that stores the test code/ID.
        /// </summary>
        public string TestCodeAttribute
        {
            get { return _testCodeAttribute; }
            set
            {
                if (_testCodeAttribute == value)
                    return;
                _testCodeAttribute = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the fault code attribute name.   This is the attribute that stores the fault group code/ID.
        /// </summary>
        public string FaultCodeAttribute
        {
            get { return _faultCodeAttribute; }
            set
            {
                if (_faultCodeAttribute == value)
                    return;
                _faultCodeAttribute = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the test procedure attribute name.   This is the attribute that stores the test steps.
        /// </summary>
        public string TestProcedureAttribute
        {
            get { return _testProcedureAttribute; }
            set
            {
                if (_testProcedureAttribute == value)
                    return;
                _testProcedureAttribute = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the repair instructions attribute name.   This is the attribute that stores the repair instructions.
        /// </summary>
        public string RepairInstructionsAttribute
        {
            get { return _repairInstructionsAttribute; }
            set
            {
                if (_repairInstructionsAttribute == value)
                    return;
                _repairInstructionsAttribute = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets the output directory to which the configuration file and debug view will be written.
        /// </summary>
        public string PublishLocation
        {
            get { return _publishLocation; }
            set
            {
                if (_publishLocation == value)
                    return;
                _publishLocation = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Store collection of embedded format versions that have comprise the different publications
        /// </summary>
        public EmbeddedVersionCollection Versions
        {
            get { return _versions; }
        }

        /// <summary>
        /// Gets or sets the comments on the description of this embedded format version
        /// </summary>
        public string Comments
        {
            get { return _comments; }
            set
            {
                if (_comments == value)
                    return;
                _comments = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether notifies us of a possible change in the state of dirtiness for this configuration.
        /// </summary>
        public bool UpdateRequired
        {
            get { return _updateRequired; }
            set
            {
                // Unlike EmbeddedVersion, this raises UpdateStateChanged on every assignment. That
                // includes assigning false and assigning the value already held.
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resets the update required flag to false.
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Writes the field directly, so listeners are not told that the object became clean.
            _updateRequired = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedDiagnosticConfiguration"/> class.
        /// </summary>
        public EmbeddedDiagnosticConfiguration()
        {
            // These defaults match the fallbacks Import uses when the DateFormat or
            // ContextDelimiter node yields null.
            _dateFormat = "yyyy-MM-dd";
            _contextAttribute = string.Empty;
            _contextDelimiter = ":";
            _testContextAttribute = string.Empty;
            _testCodeAttribute = string.Empty;
            _faultCodeAttribute = string.Empty;
            _testProcedureAttribute = string.Empty;
            _repairInstructionsAttribute = string.Empty;
            // A relative name; SetSubdirectory can later place it under a subdirectory.
            _publishLocation = "Embedded Format";
            _versions = new EmbeddedVersionCollection();
            _comments = string.Empty;
            _subdirectorySet = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedDiagnosticConfiguration"/> class.
        /// </summary>
        /// <param name="subdirectory">Subdirectory to which the publication will be stored.</param>
        public EmbeddedDiagnosticConfiguration(string subdirectory)
        {
            _dateFormat = "yyyy-MM-dd";
            _contextAttribute = string.Empty;
            _contextDelimiter = ":";
            _testContextAttribute = string.Empty;
            _testCodeAttribute = string.Empty;
            _faultCodeAttribute = string.Empty;
            _testProcedureAttribute = string.Empty;
            _repairInstructionsAttribute = string.Empty;
            // Example: subdirectory "Proj" gives "Proj", the path separator, then "Embedded
            // Format". _subdirectorySet stays false here, so a later SetSubdirectory call still
            // prepends its argument to this path.
            _publishLocation = Path.Combine(subdirectory, "Embedded Format");
            _versions = new EmbeddedVersionCollection();
            _comments = string.Empty;
            _subdirectorySet = false;
        }

        /// <summary>
        /// Prefixes the publish location with the subdirectory once only. Later calls do nothing,
        /// as do calls after PublishLocation was loaded from XML. The object is not marked dirty.
        /// If the current location is rooted, Path.Combine returns it unchanged.
        /// </summary>
        public void SetSubdirectory(string subdirectory)
        {
            if (_subdirectorySet)
                return;
            _publishLocation = Path.Combine(subdirectory, _publishLocation);
            _subdirectorySet = true;
        }


        /// <summary>
        /// Disposes of the Embedded Configuration.
        /// </summary>
        public void Dispose()
        {
            // Removes every UpdateStateChanged subscriber, so a disposed configuration no longer
            // notifies its owner.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of the Embedded Configuration.
        /// </summary>
        /// <param name="disposing">true if we are processing disposing data (vs. deconstruction)</param>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    // GetInvocationList returns a copy, so unsubscribing each handler inside the
                    // loop does not disturb the iteration.
                    foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= del;
                    }
                }
            }
        }

        /// <summary> Process the Embedded Specific xml formatted data for this object.</summary>
        /// <remarks>Each class must read its own data from the document and not mess with the reader's location in the document.</remarks>
        /// <param name="reader">the reader used to read from the data.</param>
        /// <param name="NodeName">The name of the node that contains the xml formatted data for this object.</param>
        /// <returns>Returns true if the node was identified as belonging to Embedded configuration invalid otherwise.</returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // Node names are compared ordinally and case-sensitively. They must match the names
            // WriteXml writes, including the singular "RepairInstructionAttribute". Fields are
            // assigned directly, so importing neither marks the object dirty nor raises
            // UpdateStateChanged. Returning false lets the caller offer the node to another
            // reader.
            if (NodeName.Equals("DateFormat"))
                _dateFormat = reader.ReadTextNodeValue(NodeName) ?? "yyyy-MM-dd";
            else if (NodeName.Equals("ContextAttribute"))
                _contextAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ContextDelimiter"))
                _contextDelimiter = reader.ReadTextNodeValue(NodeName) ?? ":";
            else if (NodeName.Equals("TestContextAttribute"))
                _testContextAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("TestCodeAttribute"))
                _testCodeAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("FaultCodeAttribute"))
                _faultCodeAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("TestProcedureAttribute"))
                _testProcedureAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("RepairInstructionAttribute"))
                _repairInstructionsAttribute = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("PublishLocation")) // Preserving old naming convention
            { 
                // A null value gives an empty location rather than the constructor default.
                // Marking the subdirectory as set keeps SetSubdirectory from prefixing a path that
                // was saved already combined.
                _publishLocation = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                _subdirectorySet = true;
            }
            else if (NodeName.Equals("EmbeddedVersions"))
                reader.ReadObjectData<EmbeddedVersionCollection>(_versions, NodeName);
            else if (NodeName.Equals("Comments"))
                _comments = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else
                return false;
            return true;
        }

        /// <summary> Write the object's data as Xml through an XmlWriter.</summary>
        /// <param name="writer">XML writer to write this class to</param>
        public void WriteXml(XmlWriter writer)
        {
            // The element names here are the keys Import matches on. Renaming one side alone
            // leaves that value at its constructor default on load.
            writer.WriteStartElement("EmbeddedConfiguration");
            writer.WriteElementString("DateFormat", _dateFormat);
            writer.WriteElementString("ContextAttribute", _contextAttribute);
            writer.WriteElementString("ContextDelimiter", _contextDelimiter);
            writer.WriteElementString("TestContextAttribute", _testContextAttribute);
            writer.WriteElementString("TestCodeAttribute", _testCodeAttribute);
            writer.WriteElementString("FaultCodeAttribute", _faultCodeAttribute);
            writer.WriteElementString("TestProcedureAttribute", _testProcedureAttribute);
            writer.WriteElementString("RepairInstructionAttribute", _repairInstructionsAttribute);
            writer.WriteElementString("PublishLocation", _publishLocation);
            Versions.WriteXml(writer, "EmbeddedVersions");
            writer.WriteElementString("Comments", _comments);
            writer.WriteEndElement();
        }
        /// <summary>
        /// Reads what WriteEmbeddedFormat writes. A flag 0 gives back the fixed choice ("[Item
        /// Name]" and so on); an attribute name comes back with the prefix the writer removed.
        /// </summary>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            _ = reader.ReadInt16();
            _contextAttribute = reader.ReadByte() == 0 ? ReadEmpty(reader, "[Item Name]") : "Attribute: " + reader.ReadString();
            _contextDelimiter = reader.ReadString();
            _testContextAttribute = reader.ReadString();
            _testCodeAttribute = reader.ReadByte() == 0 ? ReadEmpty(reader, "[Test Name]") : "Attribute: " + reader.ReadString();
            _faultCodeAttribute = reader.ReadByte() == 0 ? ReadEmpty(reader, "[Fault Group Name]") : "Attribute: " + reader.ReadString();
            _testProcedureAttribute = reader.ReadByte() == 0 ? ReadEmpty(reader, "[Test Description]") : reader.ReadString();
            _repairInstructionsAttribute = reader.ReadByte() switch
            {
                1 => ReadEmpty(reader, "[Design Description]"),
                2 => "Fault Group Attribute: " + reader.ReadString(),
                3 => "Repair Item Attribute: " + reader.ReadString(),
                _ => ReadEmpty(reader, "[Default Description]")
            };
        }

        /// <summary>
        /// Skips the empty string written after a fixed choice and returns the choice.
        /// </summary>
        private static string ReadEmpty(ProjectReader reader, string choice)
        {
            _ = reader.ReadString();
            return choice;
        }

        /// <summary>
        /// Writes the project-embedded format
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <returns> The number of bytes written.</returns>
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            // Binary layout: the version short comes first. Then a flag byte and a string for
            // context, the delimiter and test context strings with no flag, and a flag byte and a
            // string each for test code, fault code, test procedure and repair instructions.
            // DateFormat, PublishLocation, Versions and Comments are not written.
            writer.Write(EmbeddedDiagnosticConfiguration.EmbeddedFILEVER);
            int b = 0;

            //Write context attribute
            if (_contextAttribute == "[Item Name]")
            {
                // The "[Item Name]" choice is encoded as flag 0 with an empty string. Every branch
                // writes exactly one flag byte and one string, so the layout stays fixed.
                writer.Write((byte)0);
                b += writer.WriteString(string.Empty);
            }
            else
            {
                // Any other value is flag 1 followed by the attribute name, with a leading
                // "Attribute: " stripped. Example: "Attribute: Scenario" is written as "Scenario".
                writer.Write((byte)1);

                string context = string.Empty;
                if (_contextAttribute.StartsWith("Attribute: "))
                    context = _contextAttribute.Substring("Attribute: ".Length);
                else
                    context = _contextAttribute;
                b += writer.WriteString(context);
            }

            //write the context delimeter
            b +=  writer.WriteString(_contextDelimiter);
            //write the test content attribute
            b +=  writer.WriteString(_testContextAttribute);



            //write the test code attribute
            if (_testCodeAttribute == "[Test Name]")
            {
                // "[Test Name]" is encoded as flag 0 with an empty string.
                writer.Write((byte)0);
                b +=writer.WriteString(string.Empty);
            }
            else
            {
                // The same stripping as for context applies: "Attribute: Code" is written as
                // "Code".
                writer.Write((byte)1);

                string tc = string.Empty;
                if (_testCodeAttribute.StartsWith("Attribute: "))
                    tc = _testCodeAttribute.Substring("Attribute: ".Length);
                else
                    tc = _testCodeAttribute;
                b +=  writer.WriteString(tc);
            }

            //write the fault code attribute
            if (_faultCodeAttribute == "[Fault Group Name]")
            {
                // "[Fault Group Name]" is encoded as flag 0 with an empty string.
                writer.Write((byte)0);
                b +=  writer.WriteString(string.Empty);
            }
            else
            {
                writer.Write((byte)1);

                string fc = string.Empty;
                if (_faultCodeAttribute.StartsWith("Attribute: "))
                    fc = _faultCodeAttribute.Substring("Attribute: ".Length);
                else
                    fc = _faultCodeAttribute;
                b +=  writer.WriteString(fc);
            }

            //Write the test procedure
            if (_testProcedureAttribute == "[Test Description]")
            {
                // "[Test Description]" is encoded as flag 0 with an empty string.
                writer.Write((byte)0);
                b += writer.WriteString(string.Empty);
            }
            else
            {
                // The value is written as it stands; unlike the three attributes above, no
                // "Attribute: " prefix is removed.
                writer.Write((byte)1);
                b +=  writer.WriteString(_testProcedureAttribute);
            }

            //Write the repair instructions
            if (_repairInstructionsAttribute == "[Default Description]")
            {
                // Repair instructions use four flag values. 0 is "[Default Description]" and 1 is
                // "[Design Description]", both with an empty string. 2 and 3 are a fault group or
                // repair item attribute, followed by its name.
                writer.Write((byte)0);
                b +=  writer.WriteString(string.Empty);
            }
            else if (_repairInstructionsAttribute == "[Design Description]")
            {
                writer.Write((byte)1);
                b +=  writer.WriteString(string.Empty);
            }
            else if (_repairInstructionsAttribute.StartsWith("Fault Group Attribute: "))
            {
                // Example: "Fault Group Attribute: Fix" is written as flag 2 and "Fix".
                writer.Write((byte)2);
                string s = _repairInstructionsAttribute.Substring("Fault Group Attribute: ".Length);
                b +=  writer.WriteString(s);
            }
            else if (_repairInstructionsAttribute.StartsWith("Repair Item Attribute: "))
            {
                writer.Write((byte)3);
                string s = _repairInstructionsAttribute.Substring("Repair Item Attribute: ".Length);
                b +=  writer.WriteString(s);
            }
            else
            {
                // Any other value, including an empty one, is encoded the same way as "[Default
                // Description]".
                writer.Write((byte)0);
                b+= writer.WriteString(string.Empty);
            }
            // b counts only the strings. The 7 adds the 2-byte version short and the five flag
            // bytes.
            return 7 + b;
        }
    }
}
