using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Assigns one item of a classification: ClassificationID names the classification and
    /// ClassificationItemID the chosen item. Both default to -1. Editing either one sets
    /// UpdateRequired, and owning collections listen for that.
    /// </summary>
    public class ClassificationInstance : IXmlReader, IDisposable, IDSISerializer
    {
        /// <summary>
        /// Written as an Int16 ahead of the fields in the binary form. Read consumes it without
        /// checking the value.
        /// </summary>
        static readonly short FILEVER = 100;

        #region NotifyModificationState Implementation


        private bool updateRequired = false;

        /// <summary>
        /// Event, raised when the update state is changed.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        /// <summary>
        /// Raises the <see cref="UpdateStateChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        #endregion


        #region Class Items
        private int _classificationID = -1;

        /// <summary>
        /// The Classification ID
        /// </summary>
        public int ClassificationID
        {
            get { return _classificationID; }
            set 
            {
                // Returning on an equal value stops a no-op assignment from marking the instance
                // modified.
                if (_classificationID == value) return;

                _classificationID = value;

                UpdateRequired = true;
            }
        }


        private int _classificationItemID = -1;

        /// <summary>
        /// The Classification Item ID
        /// </summary>
        public int ClassificationItemID
        {
            get { return _classificationItemID; }
            set 
            {
                if (_classificationItemID == value) return;

                _classificationItemID = value;

                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ClassificationInstance" /> is modified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                // UpdateStateChanged fires only when the flag actually flips, so repeated edits
                // raise it once until the flag is reset.
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the update information.
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Clears the field directly, so no UpdateStateChanged is raised and listeners are not
            // told the instance is unmodified again.
            updateRequired = false;
        }


        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClassificationInstance"/> class.
        /// </summary>
        public ClassificationInstance()
        {
        }

        /// <summary>
        /// Assigns the fields rather than the properties, so a newly built instance starts with
        /// UpdateRequired false.
        /// </summary>
        internal ClassificationInstance(int classificationID, int classificationItemID)
        {
            _classificationID = classificationID;
            _classificationItemID = classificationItemID;
        }
        #endregion

        #region IDispose
        private bool disposedValue;
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Detaching every subscriber stops a disposed instance from reaching the
                    // collection that held it.
                    if (UpdateStateChanged != null)
                        foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                            UpdateStateChanged -= d;
                }


                disposedValue = true;
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="ClassificationInstance"/> instance.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion


        #region IXmlReader
        /// <summary>
        /// Initializes the reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void InitializeReader(MlReader reader)
        {
            // The fields are set directly so that loading does not mark the instance modified.
            _classificationID = reader.ReadAttributeIntValue("ID");
            _classificationItemID = reader.ReadAttributeIntValue("ItemID");
        }

        /// <summary>
        /// Imports the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="NodeName">Name of the node.</param>
        /// <returns></returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // An instance has no child nodes, so it returns false for any nested node.
            return false;
        }

        #endregion

        #region IXmlWriter
        /// <summary>
        /// Writes the content of this object as an XML stream.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // This element name must match the name ClassificationInstanceCollection.Import looks
            // for, or saved instances are skipped on load.
            writer.WriteStartElement("ClassificatinInstance");
            writer.WriteAttributeString("ID", _classificationID.ToString());
            writer.WriteAttributeString("ItemID", _classificationItemID.ToString());
            writer.WriteEndElement();
        }
        #endregion

        #region IDSISerializable Members

        /// <summary>
        /// Reads the specified reader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            _classificationID = reader.ReadInt32();
            _classificationItemID = reader.ReadInt32();
        }
        /// <summary>
        /// Writes the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <returns></returns>
        public int Write(ProjectWriter writer)
        {
            writer.Write( FILEVER );
            writer.Write( _classificationID );
            writer.Write( _classificationItemID );

            // Byte count written: 2 for the Int16 version plus 4 for each Int32 ID, so 2 + 4 + 4 =
            // 10.
            return 10;
        }

        #endregion
    }
}
