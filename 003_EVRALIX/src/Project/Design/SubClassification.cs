/*
 * Holds one classification record (ID, name, description and a collection of items) that tracks
 * unsaved edits and round-trips through XML. Property setters mark the object dirty through
 * UpdateRequired, which raises UpdateStateChanged only when the flag actually flips. Import is
 * called once per child node name and fills fields directly, while WriteXml emits the matching
 * element names under an ItemClassification element. Dispose detaches UpdateStateChanged
 * subscribers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design
{
    public class SubClassification : IXmlReader, IDisposable, Text.INameChanged
    {
        public event EventHandler? UpdateStateChanged;

        /// <summary>
        /// Triggers the UpateStateChanged event
        /// </summary>
        /// <param name="e">event agruments, usually EventArgsEmpty</param>
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Name changed event.
        /// </summary>
        public event EventHandler? NameChanged;

        /// <summary>
        /// Triggers the NameChanged event
        /// </summary>
        /// <param name="e">Event arguments.  use Empty</param>
        private void OnNameChanged(EventArgs e)
        {
            NameChanged?.Invoke(this, e);
        }

        private int _id;
        public int ID
        {
            get { return _id; }
            set
            {
                // Assigning the same ID returns early, so it neither marks the object dirty nor
                // raises any event.
                if (_id == value)
                {
                    return;
                }
                _id = value;
                UpdateRequired = true;
            }
        }

        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                {
                    return;
                }
                _name = value;
                // UpdateRequired is set before NameChanged fires, so NameChanged handlers already
                // see the object as dirty.
                UpdateRequired = true;
                OnNameChanged(EventArgs.Empty);
            }
        }

        private string _description = string.Empty;
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value)
                {
                    return;
                }
                _description = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Items returns this same readonly instance, and changes made inside the collection do not
        /// set UpdateRequired here.
        /// </summary>
        private readonly ClassificationItemCollection _classifications = [];
        public ClassificationItemCollection Items
        {
            get { return _classifications; }
        }

        private bool updateRequired = false;
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                // The event fires only on a transition: the first edit raises it, while further
                // edits with the flag already true raise nothing.
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        public void ResetUpdateRequired()
        {
            // Writes the field directly, so the flag goes false without raising
            // UpdateStateChanged.
            updateRequired = false;
        }

        public SubClassification() { }

        /// <summary>
        /// Used for local cache retrieval
        /// </summary>
        internal SubClassification(int id, string name, string description)
        {
            // Fields are assigned directly, so the new object starts with UpdateRequired false and
            // no events raised.
            _id = id;
            _name = name;
            _description = description;
        }

        private bool disposedValue = false;

        /// <summary>
        /// Release used resources of the object.
        /// </summary>
        /// <param name="disposing">pass false if calling from destructor</param>
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls do nothing after the first.
            if (!disposedValue)
            {
                if (disposing && UpdateStateChanged != null)
                {
                    // GetInvocationList returns an array, so removing handlers from the event
                    // inside the loop does not disturb the iteration.
                    foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= handler;
                    }

                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Release used resources of the object.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #region IXmlReader
        public bool Import(MlReader reader, string NodeName)
        {

            // Node names are matched case-sensitively. Unknown names return false so the caller
            // can deal with them, and loaded values bypass the setters, so no dirty flag or
            // NameChanged is raised.
            if (NodeName.Equals("ID"))
            {
                _id = reader.ReadIntNodeValue(NodeName);

            }
            else if (NodeName.Equals("Name"))
            {
                // A null text value is stored as an empty string, keeping Name non-null.
                _name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;

            }
            else if (NodeName.Equals("Description"))
            {
                _description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;

            }
            else if (NodeName.Equals("ClassificationItems"))
            {
                // The reader fills the existing collection in place rather than replacing it.
                reader.ReadObjectData(_classifications, NodeName);

            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion

        #region IXmlWriter
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ItemClassification");
            writer.WriteElementString("ID", _id.ToString());
            writer.WriteElementString("Name", _name);
            // A blank or whitespace description is not written, so reading the XML into a new
            // object leaves Description empty.
            if (!string.IsNullOrWhiteSpace(_description))
                writer.WriteElementString("Description", _description);

            // The collection writes its own nested element before the ItemClassification element
            // is closed.
            _classifications.WriteXml(writer);
       

            writer.WriteEndElement();
        }
        #endregion
    }
}
