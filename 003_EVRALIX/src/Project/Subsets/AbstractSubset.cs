using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Subsets
{
    /// <summary>
    /// An abstract class for a subset.
    /// </summary>
    public abstract class AbstractSubset : IDisposable
    {
        /// <summary>
        /// The unique ID for the subset.
        /// </summary>
        protected int _id = -1;
        /// <summary>
        /// The name of this component.
        /// </summary>
        protected string _name = string.Empty;
        /// <summary>
        /// The description of this component.
        /// </summary>
        protected string _description = string.Empty;

        /// <summary>
        /// A flag to indicate an update is required.
        /// </summary>
        protected bool updateRequired = false;
        /// <summary>
        /// An event that indicates the calculation state of the object has changed.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        /// <summary>
        /// A method to throw the state changed event.>
        /// </summary>
        /// <param name="e">The event args.</param>
        protected void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// An event that indicates the collection has changed.
        /// </summary>
        public event EventHandler CollectionChanged;
        /// <summary>
        /// A method to throw the collection changed event.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// An event indicating the subset name has changed.
        /// </summary>
        public event EventHandler NameChanged;
        /// <summary>
        /// A method to throw the name changed event.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected void OnNameChanged(EventArgs e)
        {
            NameChanged?.Invoke(this, e);
        }

        /// <summary>
        /// A unique ID for the subset.
        /// </summary>
        public int ID
        {
            // ID changes only flag the subset for update; unlike Name, no NameChanged event is
            // raised.
            get { return _id; }
            set
            {
                if (_id == value) return;
                _id = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Get/Set the name of the subset.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set 
            {
                if (_name == value) return;
                _name = value;
                UpdateRequired = true;
                OnNameChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Get/Set the description of the subset.
        /// </summary>
        public string Description 
        {
            get { return _description; }
            set
            {
                if (_description == value) return;
                _description = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// True if the component has to be updated.
        /// </summary>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                // The event fires only on a real transition, so setting true twice raises it once.
                if (updateRequired != value)
                {
                    updateRequired = value;
                    // throw event
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A method to reset the required calculation flag.
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Writes the field directly, so clearing the flag raises no UpdateStateChanged event.
            updateRequired = false;
        }

        /// <summary>
        /// A handler that flags this subset for update when a watched object changes state.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void Object_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        /// <summary>
        /// Create a new AbstractSubset.
        /// </summary>
        public AbstractSubset() { }

        /// <summary>
        /// An internal constructor for an AbstractSubset.
        /// </summary>
        /// <param name="id">The unique ID for the subset.</param>
        /// <param name="name">The name of the subset.</param>
        /// <param name="description">The description of the subset.</param>
        internal AbstractSubset(int id, string name, string description)
        {
            // Fields are set directly so construction raises no events and leaves UpdateRequired
            // false.
            _id = id;
            _name = name;
            _description = description;
            updateRequired = false;
        }

        #region IDisposable support
        /// <summary>
        /// A method to dispose of the component.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A method to dispose of the component.
        /// </summary>
        /// <param name="disposing">True if disposing, false if finalizing.</param>
        public virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // remove all event listeners
                if (UpdateStateChanged != null)
                {
                    // GetInvocationList returns a snapshot array, so unsubscribing each handler
                    // inside the loop does not disturb the iteration.
                    foreach (var d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= d;
                    }
                }
                if (CollectionChanged != null)
                {
                    foreach (var d in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        CollectionChanged -= d;
                    }
                }
                if (NameChanged != null)
                {
                    foreach (var d in NameChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        NameChanged -= d;
                    }
                }
            }
        }
        #endregion

        #region reading and writing functions
        /// <summary>
        /// Intialize the reader by reading the reader for the component's specific data.
        /// </summary>
        /// <param name="reader">An MLReader containing the components ID.</param>
        public virtual void InitializeReader(MlReader reader)
        {
            // Goes through the properties, so loading a differing ID or name sets UpdateRequired
            // and a new name raises NameChanged.
            ID = reader.ReadAttributeIntValue("ID");
            Name = reader.ReadAttributeTextValue("Name");
        }

        /// <summary>
        /// A method to import information from an xml tag and fill all variables.
        /// </summary>
        /// <param name="reader">An MLReader containing the components data.</param>
        /// <param name="NodeName">The name of the node.</param>
        /// <returns>True if the node was found and imported.</returns>
        public virtual bool Import(MlReader reader, string NodeName)
        {
            // All EVRALIX Component parameters are saved as attributes but ignored
            if (NodeName.Equals("Description"))
            {
                // Written to the field so a loaded description does not flag an update; a null
                // result is stored as an empty string.
                _description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A method to write the contents of the components data to an XmlWriter.
        /// </summary>
        /// <param name="writer">An XmlWriter object.</param>
        public virtual void WriteXml(XmlWriter writer)
        {
            // All EVRALIX Component parameters are saved as attributes
            writer.WriteAttributeString("ID", _id.ToString());
            // Attributes must be written before the Description child element, since XmlWriter
            // cannot add attributes once element content has started.
            writer.WriteAttributeString("Name", _name);
            // A null, empty or whitespace-only description is not written, so it returns as the
            // object's existing description (empty for a new object) on the next load.
            if (!string.IsNullOrWhiteSpace(_description)) writer.WriteElementString("Description", _description);
        }

        /// <summary>
        /// Read all class contents from a binary stream.
        /// </summary>
        /// <param name="reader">An object that implements the EVRALIXReader interface.</param>
        public virtual void Read(ProjectReader reader)
        {
            // Version of File Reader -------------
            reader.ReadInt16();
            //-------------------------------------
            _id = reader.ReadInt32();
            // Fields are read in the order Write emits them (version, ID, name, description) and
            // are set directly, so no events fire.
            _name = reader.ReadString();
            _description = reader.ReadString();
        }

        // The version of the class for binary serialization.
        static readonly short FILEVER = 100;

        /// <summary>
        /// Write all the class contents to a binary stream.
        /// </summary>
        /// <param name="writer">An object that implements the EVRALIXWriter interface.</param>
        /// <returns>The number of bytes written.</returns>
        public virtual int Write(ProjectWriter writer)
        {
            // The order here is the binary format Read expects; changing it breaks existing files
            // unless FILEVER and Read change with it.
            writer.Write(FILEVER);
            writer.Write(_id);
            int bytes = writer.WriteString(_name);
            bytes += writer.WriteString(_description);
            // 2 bytes for the Int16 version plus 4 for the Int32 ID plus whatever WriteString
            // reports for the two strings, e.g. 5 and 3 give 14.
            return 2 + 4 + bytes;
        }

        /// <summary>
        /// A method to get the name of the object as a string.
        /// </summary>
        /// <returns>A string value.</returns>
        public override string ToString()
        {
            return Name;
        }
        #endregion

    }
}
