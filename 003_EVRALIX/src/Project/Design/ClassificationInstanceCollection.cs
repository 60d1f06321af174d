using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Collection object for storage of <see cref="ClassificationInstance"/>s
    /// </summary>
    public class ClassificationInstanceCollection : IEnumerable<ClassificationInstance>, IXmlReader, IDisposable, IDSISerializer
    {
        /// <summary>
        /// Binary version tag written before the count. Read skips it without checking.
        /// </summary>
        private static readonly short FILEVER = 100;
        /// <summary>
        /// Kept in ascending ClassificationID order, with at most one entry per ID, when filled
        /// through Add and UpdateInstance. Every lookup is a binary search that relies on this
        /// order. Import and Read append in stored order, so stored data must already be ascending,
        /// as WriteXml and Write produce it.
        /// </summary>
        private readonly List<ClassificationInstance> _list = new List<ClassificationInstance>();

        /// <summary>
        /// Occurs when there is a change to a Classification.
        /// </summary>
        public event EventHandler CollectionChanged;
        /// <summary>
        /// Raises the <see cref="CollectionChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }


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


        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ClassificationInstanceCollection" /> is modified.
        /// </summary>
        /// <value>
        ///   <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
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

        /// <summary>
        /// Resets the update information.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }


        /// <summary>
        /// Handles the UpdateStateChanged event of the Classification asset control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void Object_UpdateStateChanged(object sender, EventArgs e)
        {
            // Any stored instance that becomes modified marks the whole collection modified.
            UpdateRequired = true;
        }
        #endregion


        /// <summary>
        /// Gets the number of active Classifications.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public int Count { get { return _list.Count; } }
        

        #region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="ClassificationInstanceCollection"/> class.
        /// </summary>
        public ClassificationInstanceCollection()
        {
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
                    // Handlers are removed before Clear so that the change events Clear raises
                    // during disposal reach no outside subscriber.
                    if (CollectionChanged != null)
                        foreach (EventHandler d in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                            CollectionChanged -= d;

                    if (UpdateStateChanged != null)
                        foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                            UpdateStateChanged -= d;

                    Clear();
                }


                disposedValue = true;
            }
        }

        /// <summary>
        /// Releases all resources used by this <see cref="ClassificationInstanceCollection"/> instance.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Add/Remove
        /// <summary>
        /// Clears the collections by removing all known Classifications.
        /// </summary>
        public void Clear()
        {
            // The collection owns its instances: Clear unhooks and disposes them, so they must not
            // be used afterwards.
            foreach( ClassificationInstance item in _list )
            {
                if( item != null )
                {
                    item.UpdateStateChanged -= Object_UpdateStateChanged;
                    item.Dispose();
                }
            }
            _list.Clear();

            // Raised even when the list was already empty.
            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
        }


        /// <summary>
        /// Adds the specified classification to the collection.
        /// </summary>
        /// <param name="instance">The classification instance.</param>
        /// <param name="notify">if set to <c>true</c> [notify].</param>
        public void Add(ClassificationInstance instance, bool notify)
        {
            // A null instance is ignored without notice.
            if (instance == null) return;
            var ID = instance.ClassificationID;

            // Lower-bound binary search. It ends at the first index whose ID is not less than the
            // target, which is both the match position and the insertion point. For IDs [3, 5, 9],
            // target 5 gives 1, 6 gives 2, and 10 gives 3 (Count).
            int startSearch = 0, midSearch, lastSearch = _list.Count;
            while (startSearch < lastSearch)
            {
                // Taking half the distance from start avoids the overflow that start + last could
                // hit.
                midSearch = startSearch + ((lastSearch - startSearch) / 2);
                if (_list[midSearch].ClassificationID < ID)
                    startSearch = midSearch + 1;
                else // test == 0, we want to find earliest, so keep going until exhausted
                    lastSearch = midSearch;
            }
            // An existing entry for this ID only takes over the new item ID. The passed instance
            // is neither stored nor subscribed, and notify is not acted on here.
            if ((startSearch < _list.Count) && (_list[startSearch].ClassificationID == ID))
            {
                _list[startSearch].ClassificationItemID = instance.ClassificationItemID;
                return;
            }
            if (startSearch == _list.Count)
                _list.Add(instance);
            else
                _list.Insert(startSearch, instance);

            // Only newly stored instances are subscribed, so later edits to them mark the
            // collection modified.
            instance.UpdateStateChanged += Object_UpdateStateChanged;

            // Passing false lets bulk filling skip the flag and the event.
            if (notify)
            {
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
            }
        }
        #endregion

        #region Remove
        /// <summary>
        /// Removes the specified classification from the collection.
        /// </summary>
        /// <param name="classification">The classification.</param>
        public void Remove(Classification classification)
        {
            // classification must not be null, because its ID is read without a check.
            Remove(classification.ID);
        }
        /// <summary>
        /// Removes the specified classification instance from the collection.
        /// </summary>
        /// <param name="instance">The classification instance.</param>
        public void Remove(ClassificationInstance instance)
        {
            Remove(instance.ClassificationID);
        }
        /// <summary>
        /// Removes an instance based on its sorting classification id.
        /// </summary>
        /// <param name="classificationID">The classificaiton ID.</param>
        public void Remove(int classificationID)
        {
            int startSearch = 0, midSearch, endSearch = _list.Count;
            while (startSearch < endSearch)
            {
                midSearch = startSearch + ((endSearch - startSearch) / 2);
                if (_list[midSearch].ClassificationID < classificationID)
                    startSearch = midSearch + 1;
                else // test == 0, we want to find earliest, so keep going until exhausted
                    endSearch = midSearch;
            }
            // An ID that is not present results in no change.
            if ((startSearch < _list.Count) && (_list[startSearch].ClassificationID == classificationID))
            {
                _list[startSearch].UpdateStateChanged -= Object_UpdateStateChanged;
                _list.RemoveAt(startSearch);
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
            }
        }
        #endregion

        #region Find
        /// <summary>
        /// Finds an instance of the specified classification.
        /// </summary>
        /// <param name="classification">The classification.</param>
        /// <returns></returns>
        public ClassificationInstance Find(Classification classification)
        {
            // A null classification yields null rather than throwing.
            if (classification == null)
                return null;

            int ID = classification.ID;
            return Find(ID);
        }
        /// <summary>
        /// Finds an instance of this classification ID
        /// </summary>
        /// <param name="classificationID">The classification ID.</param>
        /// <returns></returns>
        public ClassificationInstance Find(int classificationID)
        {
            int startSearch = 0, midSearch, lastSearch = _list.Count;
            while (startSearch < lastSearch)
            {
                midSearch = startSearch + ((lastSearch - startSearch) / 2);
                if (_list[midSearch].ClassificationID < classificationID)
                    startSearch = midSearch + 1;
                else // test == 0, we want to find earliest, so keep going until exhausted
                    lastSearch = midSearch;
            }
            // Returns the stored object, so edits made through it change the collection's entry.
            if ((startSearch < _list.Count) && (_list[startSearch].ClassificationID == classificationID))
                return _list[startSearch];
            return null;
        }

        #endregion

        #region NodeSet Functions
        /// <summary>
        /// Updates the specified classification within the Side info.
        /// </summary>
        /// <param name="classification">The classification.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public bool UpdateInstance(Classification classification, ClassificationItem item)
        {
            // Returns true only when the collection's content changed. Null arguments and an
            // unchanged item ID give false.
            if (classification == null || item == null)
                return false;
            var ID = classification.ID;

            int startSearch = 0, midSearch, lastSearch = _list.Count;
            while (startSearch < lastSearch)
            {
                midSearch = startSearch + ((lastSearch - startSearch) / 2);
                if (_list[midSearch].ClassificationID < ID)
                    startSearch = midSearch + 1;
                else // test == 0, we want to find earliest, so keep going until exhausted
                    lastSearch = midSearch;
            }
            if ((startSearch < _list.Count) && (_list[startSearch].ClassificationID == ID))
            {
                // An existing entry is changed in place, and CollectionChanged is not raised on
                // this path.
                if (_list[startSearch].ClassificationItemID != item.ID)
                {
                    _list[startSearch].ClassificationItemID = item.ID;
                    return true;
                }
                return false;
            }

            // The new instance starts unmodified; the collection itself is flagged below.
            ClassificationInstance newInstance = new ClassificationInstance(ID, item.ID);

            if (startSearch == _list.Count)
                _list.Add(newInstance);
            else
                _list.Insert(startSearch, newInstance);


            newInstance.UpdateStateChanged += Object_UpdateStateChanged;

            UpdateRequired = true;
            OnCollectionChanged(EventArgs.Empty);
            return true;
        }

        #endregion

        #region IXmlReader
        public bool Import(MlReader reader, string NodeName)
        {
            // Must match the element name that ClassificationInstance.WriteXml writes.
            if (NodeName.Equals("ClassificatinInstance"))
            {
                ClassificationInstance item = reader.ReadClassData<ClassificationInstance>(NodeName);
                if (item != null)
                {
                    _list.Add(item);
                    item.UpdateStateChanged += Object_UpdateStateChanged;
                }
            }
            else return false;
            return true;
        }
        #endregion

        #region IXmlWriter
        /// <summary>
        /// Writes the content of this object as an XML stream.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ClassificationInstances");
            
            foreach (ClassificationInstance item in _list)
            {
                item.WriteXml( writer );
            }
            writer.WriteEndElement();
        }

        #endregion

        #region IDSISerializable Members

        public void Read(ProjectReader reader)
        {
            // Version tag read and ignored.
            reader.ReadInt16();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Null objects are skipped, so Count can end lower than the stored count.
                ClassificationInstance instance = reader.ReadObject<ClassificationInstance>();
                if (instance != null)
                {
                    _list.Add(instance);
                    instance.UpdateStateChanged += Object_UpdateStateChanged;
                }
            }   
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int count = _list.Count;
            writer.Write(count);
            int length = 0;
            for (int i = 0; i < count; i++)
            {
                length += writer.WriteObject(_list[i]);
            }                

            // The 6 covers the Int16 version and the Int32 count; each instance adds the size that
            // WriteObject reports.
            return 6 + length;
        }
        #endregion

        #region IEnumerable<ClassificationInstance> Members

        /// <summary>
        /// Enumerates the live list, so adding or removing during enumeration makes List&lt;T&gt;
        /// throw.
        /// </summary>
        public IEnumerator<ClassificationInstance> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion
    }
}
