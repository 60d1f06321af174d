/*
 * Holds one named message set, identified by an integer ID and optionally linked to a parent set
 * by ID, and reports edits to whoever subscribes to its events. Each property setter ignores a
 * value equal to the current one; otherwise it stores the value and sets UpdateRequired, which
 * raises UpdateStateChanged, and name and description edits also raise NameChanged.
 * InitializeReader takes the ID and Name attributes and Import takes the Description and ParentID
 * child elements, matching what WriteXml emits. Dispose detaches all event subscribers.
 */
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Workbench.PopupMessages
{
    public class MessageSet : EVRALIX.Project.IDs.IID, IDisposable, IXmlReader, IXmlReaderPreProcess
    {
        public event EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        private bool updateRequired = false;
        /// <summary>
        /// The setter raises UpdateStateChanged on every assignment, even when the stored value
        /// does not change or is false; the owning collection listens to this event to set its own
        /// flag.
        /// </summary>
        public bool UpdateRequired
        {
            get => updateRequired;
            set { updateRequired = value; OnUpdateStateChanged(EventArgs.Empty); }
        }
        /// <summary>
        /// Clears the flag without raising UpdateStateChanged, so subscribers are not told about
        /// the reset.
        /// </summary>
        public void ResetUpdateRequired() { updateRequired = false; }

        public event EventHandler? NameChanged;
        private void OnNameChanged(EventArgs e)
        {
            NameChanged?.Invoke(this, e);
        }

        private int _id = -1;
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                // An equal value returns early, so reassigning the same ID neither flags an update
                // nor raises any event.
                if(_id == value) return;
                _id = value;
                UpdateRequired = true;
            }
        }
        private string _name = string.Empty;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if(_name == value) return;
                _name = value;
                UpdateRequired = true;
                // NameChanged is raised after UpdateRequired, so UpdateStateChanged subscribers
                // hear of the edit first.
                OnNameChanged(EventArgs.Empty);
            }
        }
        private string _description = string.Empty;
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if(_description == value) return;
                _description = value;
                UpdateRequired = true;
                OnNameChanged(EventArgs.Empty);
            }
        }
        private int _parentID = -1; // a parentID of -1 indicates no parent (i.e. the global message set) 
        public int ParentID
        {
            get
            {
                return _parentID;
            }
            set
            {
                if(_parentID == value) return;
                _parentID = value;
                UpdateRequired = true;
            }
        }

        //--------------------------------------------------------------
        #region Creation and Deletion ------------------------------
        public MessageSet() { }
        /// <summary>
        /// Assigns the fields directly rather than through the setters, so a new set starts with
        /// UpdateRequired false and raises no events.
        /// </summary>
        public MessageSet(int id, int parentID, string name)
        {
            _id = id;
            _parentID = parentID;
            _name = name;
            _description = string.Empty;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the disposing path does work: it removes every handler from both events so no
        /// subscriber is reached after disposal; the false path does nothing.
        /// </summary>
        public void Dispose( bool disposing )
        {
            if(disposing)
            {
                if(UpdateStateChanged is not null)
                {
                    // GetInvocationList returns a snapshot array, so unsubscribing inside the loop
                    // does not disturb the iteration.
                    foreach(var @delegate in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= @delegate;
                    }
                }
                if(NameChanged is not null)
                {
                    foreach(var @delegate in NameChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        NameChanged -= @delegate;
                    }
                }
            }
        }
        #endregion Creation and Deletion ---------------------------

        #region Xml IO ---------------------------------------------
        /// <summary>
        /// Goes through the ID and Name setters, so a value that differs from the defaults of -1
        /// and empty sets UpdateRequired and, for Name, also raises NameChanged.
        /// </summary>
        public void InitializeReader( MlReader reader )
        {
            ID = reader.ReadAttributeIntValue("ID");
            Name = reader.ReadAttributeTextValue("Name");
        }
        /// <summary>
        /// Returns true for a child element it consumed and false for any other name. It writes the
        /// fields directly, so these values raise no events and leave UpdateRequired untouched.
        /// </summary>
        public bool Import( MlReader reader, string NodeName )
        {
            if(NodeName.Equals("Description"))
            {
                // A null text value is stored as an empty string so Description stays non-null.
                _description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if(NodeName.Equals("ParentID"))
            {
                _parentID = reader.ReadIntNodeValue(NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }
        // The Messages are imported and exported by their MessageSet
        public void WriteXml( XmlWriter writer)
        {
            writer.WriteStartElement("MessageSet");
            writer.WriteAttributeString("ID",_id.ToString() );
            writer.WriteAttributeString("Name",_name );

            // -1 means no parent, so ParentID is written only for a real parent; when reading, a
            // missing element leaves the field at its -1 default.
            if(_parentID != -1)
            {
                writer.WriteElementString("ParentID", _parentID.ToString());
            }

            // Null, empty or whitespace-only descriptions are left out, and a later read then
            // keeps the default empty string.
            if(!string.IsNullOrWhiteSpace(_description))
            {
                writer.WriteElementString("Description", _description);
            }
            writer.WriteEndElement();
        }
        #endregion Xml IO ------------------------------------------
        /// <summary>
        /// Returns Name so string formatting and display show the set by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
