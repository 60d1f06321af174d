/*
 * Holds a session report's database choices, and each property setter sets UpdateRequired only on
 * a real change. Setting UpdateRequired raises UpdateStateChanged, so a listener hears about every
 * setting change. Import writes the fields directly, so loading neither marks an update nor raises
 * the event. WriteXml writes the element names that Import reads, with the enum values converted
 * to text and back through the ToXmlString and ParseString pair.
 */
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Session.Report
{
    /// <summary>
    /// Whether a session report takes repairs and resolutions from the database, and which. Any
    /// change sets UpdateRequired, which raises UpdateStateChanged. Written as the
    /// DatabaseOptions element.
    /// </summary>
    public class SessionReportDatabaseOptions : IXmlReader, IDisposable
    {
        private bool _updateRequired;
        private bool _useDatabase;
        private DisplayRepairType _displayRepairs = DisplayRepairType.Diagnosis;
        private DisplayResolutionType _displayResolutions = DisplayResolutionType.Diagnosis;

        public event EventHandler UpdateStateChanged;

        /// <summary>
        /// Only UseDatabase is taken from the argument; UpdateRequired starts false and the two
        /// display choices start at Diagnosis.
        /// </summary>
        public SessionReportDatabaseOptions(bool useDatabase)
        {
            _useDatabase = useDatabase;
        }

        public SessionReportDatabaseOptions() : this(false)
        {
        }

        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                // No equality check is made here, so every assignment raises the event, including
                // assigning false to clear a pending update.
                _updateRequired = value;
                UpdateStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool UseDatabase
        {
            get => _useDatabase;
            // A changed value marks an update, which raises the event through UpdateRequired;
            // assigning the same value does nothing.
            set { if (_useDatabase != value) { _useDatabase = value; UpdateRequired = true; } }
        }

        public DisplayRepairType DisplayRepairs
        {
            get => _displayRepairs;
            set { if (_displayRepairs != value) { _displayRepairs = value; UpdateRequired = true; } }
        }

        public DisplayResolutionType DisplayResolutions
        {
            get => _displayResolutions;
            set { if (_displayResolutions != value) { _displayResolutions = value; UpdateRequired = true; } }
        }

        /// <summary>
        /// A copy with the same settings, no handlers and no pending update.
        /// </summary>
        public SessionReportDatabaseOptions Clone()
        {
            // Because the object initializer runs inside the class, it can set the private fields
            // directly, which skips the setters, so the copy starts with no pending update and
            // raises no event.
            return new SessionReportDatabaseOptions(_useDatabase) { _displayRepairs = _displayRepairs, _displayResolutions = _displayResolutions };
        }

        public bool Import(MlReader reader, string NodeName)
        {
            switch (NodeName)
            {
                // These fields are assigned directly rather than through the properties, so
                // imported values do not count as changes.
                case "UseDatabase": _useDatabase = reader.ReadBooleanNodeValue(NodeName); break;
                // A missing text value reaches ParseString as an empty string rather than null.
                case "DisplayRepairs": _displayRepairs = DisplayRepairTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty); break;
                case "DisplayResolutions": _displayResolutions = DisplayResolutionTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty); break;
                default: return false;
            }
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DatabaseOptions");
            writer.WriteElementString("UseDatabase", _useDatabase.ToString());
            // ToXmlString gives the text that ParseString turns back into the enum when the file
            // is read by Import.
            writer.WriteElementString("DisplayRepairs", _displayRepairs.ToXmlString());
            writer.WriteElementString("DisplayResolutions", _displayResolutions.ToXmlString());
            writer.WriteEndElement();
        }
    
        public void Dispose()
        {
            // Clearing the event detaches every subscriber at once.
            UpdateStateChanged = null;
        }
    }
}
