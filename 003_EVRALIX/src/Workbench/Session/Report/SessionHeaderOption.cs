/*
 * Holds the settings of one header field, and each property setter raises UpdateStateChanged only
 * when the value really changes. Import fills the fields one child element at a time, and WriteXml
 * writes the same element names back inside a Header element. Import and the constructors write
 * the backing fields directly, so loading or building an option raises no event. Clone copies the
 * values but not the subscribers, and Dispose drops all subscribers.
 */
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Session.Report
{
    /// <summary>
    /// One field of the session report header: whether it is shown, its caption, and where its
    /// value comes from (Source "Design" for the session's own value, or the reference name of a
    /// test result set and the header field in it). Any change raises UpdateStateChanged.
    /// </summary>
    public class SessionHeaderOption : IXmlReader, IDisposable
    {
        private bool _display;
        private string _caption = string.Empty;
        private string _source = "Design";
        private string _sourceField = string.Empty;

        public event EventHandler UpdateStateChanged;

        public SessionHeaderOption()
        {
        }

        /// <summary>
        /// The arguments are stored as given, with no null check and no event, unlike Import, which
        /// turns a missing text value into an empty string.
        /// </summary>
        public SessionHeaderOption(string name, bool display, string caption, string source, string sourceField)
        {
            Name = name;
            _display = display;
            _caption = caption;
            _source = source;
            _sourceField = sourceField;
        }

        public string Name { get; private set; } = string.Empty;

        public bool Display
        {
            get => _display;
            // Assigning the current value is a no-op, so handlers run only on a real change; the
            // string setters below compare by value in the same way.
            set { if (_display != value) { _display = value; OnUpdateStateChanged(); } }
        }

        public string Caption
        {
            get => _caption;
            set { if (_caption != value) { _caption = value; OnUpdateStateChanged(); } }
        }

        public string Source
        {
            get => _source;
            set { if (_source != value) { _source = value; OnUpdateStateChanged(); } }
        }

        public string SourceField
        {
            get => _sourceField;
            set { if (_sourceField != value) { _sourceField = value; OnUpdateStateChanged(); } }
        }

        private void OnUpdateStateChanged()
        {
            UpdateStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public SessionHeaderOption Clone()
        {
            // The copy is built by the constructor, so it has the same values and a null event,
            // and handlers on this instance are not carried over.
            return new SessionHeaderOption(Name, _display, _caption, _source, _sourceField);
        }

        public bool Import(MlReader reader, string NodeName)
        {
            switch (NodeName)
            {
                // A missing text value is stored as an empty string, so Name is never left null by
                // loading.
                case "Name": Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty; break;
                case "Display": _display = reader.ReadBooleanNodeValue(NodeName); break;
                case "Caption": _caption = reader.ReadTextNodeValue(NodeName) ?? string.Empty; break;
                case "Source": _source = reader.ReadTextNodeValue(NodeName) ?? string.Empty; break;
                case "SourceField": _sourceField = reader.ReadTextNodeValue(NodeName) ?? string.Empty; break;
                // Any other element name is reported as not handled by returning false, and no
                // field changes.
                default: return false;
            }
            return true;
        }

        /// <summary>
        /// A Header element with the elements Import reads.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Header");
            writer.WriteElementString("Name", Name);
            // bool.ToString writes "True" or "False", which Import reads back through
            // ReadBooleanNodeValue.
            writer.WriteElementString("Display", _display.ToString());
            writer.WriteElementString("Caption", _caption);
            writer.WriteElementString("Source", _source);
            writer.WriteElementString("SourceField", _sourceField);
            writer.WriteEndElement();
        }

        public void Dispose()
        {
            // Clearing the event detaches every subscriber, so later changes to this option call
            // no one back.
            UpdateStateChanged = null;
        }
    }
}
