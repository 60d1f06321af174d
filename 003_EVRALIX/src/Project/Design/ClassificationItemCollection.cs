using EVRALIX.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Xml;


namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Collection object for storage of <see cref="ClassificationItem"/>s
    /// </summary>
    public class ClassificationItemCollection : IXmlReader, IEnumerable<ClassificationItem>, IDisposable
    {
        /// <summary>
        /// Kept in ascending ID order with unique IDs when filled through Add. FindByID, Add and
        /// Remove use a binary search that relies on this order. Import appends in file order, so
        /// the file must already be ascending, as WriteXml writes it.
        /// </summary>
        private readonly List<ClassificationItem> _list = new List<ClassificationItem>();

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
        /// Gets or sets a value indicating whether this <see cref="ClassificationItemCollection" /> is modified.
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
            // An edit to any stored item marks the collection modified.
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
        /// <summary>
        /// Indexes by position in ID order, not by ID. A position out of range gives null rather
        /// than throwing.
        /// </summary>
        public ClassificationItem this[int index]
        {
            get
            {
                if (index < 0 || index >= _list.Count)
                    return null;

                return _list[index];
            }
        }

        #region Constructors
        /// <summary>
        /// Creates a new instance of the <see cref="ClassificationItemCollection"/> class.
        /// </summary>
        public ClassificationItemCollection()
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
                    // Handlers are removed first so that the events Clear raises during disposal
                    // reach no outside subscriber.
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
        /// Releases all resources used by this <see cref="ClassificationItemCollection"/> instance.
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
            // The collection owns its items: Clear disposes them, so they must not be used
            // afterwards.
            foreach( ClassificationItem item in _list )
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
        /// <param name="classification">The classification.</param>
        /// <param name="notify">if set to <c>true</c> [notify].</param>
        public void Add(ClassificationItem classification, bool notify)
        {
            // A null item is ignored.
            if (classification == null) return;
            var ID = classification.ID;

            // Lower-bound binary search that ends at the first index whose ID is not less than the
            // target. For IDs [1000, 1002], target 1001 gives 1 and target 1003 gives 2.
            int startSearch = 0, midSearch, lastSearch = _list.Count;
            while (startSearch < lastSearch)
            {
                midSearch = startSearch + ((lastSearch - startSearch) / 2);
                if (_list[midSearch].ID < ID)
                    startSearch = midSearch + 1;
                else // test == 0, we want to find earliest, so keep going until exhausted
                    lastSearch = midSearch;
            }
            // A duplicate ID keeps the stored item. The passed item is dropped without
            // subscription or notification.
            if ((startSearch < _list.Count) && (_list[startSearch].ID == ID))
                return;
            if (startSearch == _list.Count)
                _list.Add(classification);
            else
                _list.Insert(startSearch, classification);

            classification.UpdateStateChanged += Object_UpdateStateChanged;

            if (notify)
            {
                UpdateRequired = true;
                OnCollectionChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Removes the classification from the collection.
        /// </summary>
        /// <param name="classification">The classification.</param>
        /// <param name="notify">if set to <c>true</c> [notify].</param>
        public bool Remove(ClassificationItem classification, bool notify)
        {
            // A null item counts as removed and returns true.
            if (classification == null) return true;
            var ID = classification.ID;

            int startSearch = 0, midSearch, lastSearch = _list.Count;
            while (startSearch < lastSearch)
            {
                midSearch = startSearch + ((lastSearch - startSearch) / 2);
                if (_list[midSearch].ID < ID)
                    startSearch = midSearch + 1;
                else // test == 0, we want to find earliest, so keep going until exhausted
                    lastSearch = midSearch;
            }
            if ((startSearch < _list.Count) && (_list[startSearch].ID == ID))
            {
                // Matching is by ID, so a different object with the same ID is removed as well.
                _list.RemoveAt(startSearch);

                if (notify)
                {
                    UpdateRequired = true;
                    OnCollectionChanged(EventArgs.Empty);
                }

                return true;
            }
            // Returns false only when the ID is absent.
            return false;
        }

        /// <summary>
        /// Adds the new classification.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public ClassificationItem AddNewClassification(string name)
        {
            // Index is set to the current Count, which places the new item last in display order:
            // with 3 items it gets Index 3.
            ClassificationItem item = new ClassificationItem(GetNextID(), _list.Count, name);

            Add(item, true);

            return item;
        }

        private int GetNextID()
        {
            // IDs start at 1000, and a new ID goes one above the highest in use. IDs 1000, 1004
            // and 12 give 1005; an empty list gives 1000.
            int nextID = 1000;

            for (int i = _list.Count; --i >= 0; )
            {
                if (_list[i].ID >= nextID)
                    nextID = _list[i].ID + 1;
            }
            return nextID;
        }
        #endregion


        #region Find
        /// <summary>
        /// Finds a classification with the specified ID
        /// </summary>
        /// <param name="ID">The ID.</param>
        /// <returns></returns>
        public ClassificationItem FindByID(int ID)
        {
            int startSearch = 0, midSearch, lastSearch = _list.Count;
            while (startSearch < lastSearch)
            {
                midSearch = startSearch + ((lastSearch - startSearch) / 2);
                if (_list[midSearch].ID < ID)
                    startSearch = midSearch + 1;
                else // test == 0, we want to find earliest, so keep going until exhausted
                    lastSearch = midSearch;
            }
            if ((startSearch < _list.Count) && (_list[startSearch].ID == ID))
                return _list[startSearch];
            return null;
        }
        /// <summary>
        /// Finds the classification by name.
        /// </summary>
        /// <param name="Name">The name.</param>
        /// <returns></returns>
        public ClassificationItem FindClassificationByName(string Name)
        {
            // Linear scan using ordinal, case-sensitive equality; the first match in ID order
            // wins.
            for (int i = Count, j = 0; j < i; j++)
            {
                if (_list[j].Name.Equals(Name))
                    return _list[j];
            }
            return null;
        }
        /// <summary>
        /// Finds the classification by its fully qualified name.
        /// </summary>
        /// <param name="Name">The name.</param>
        /// <returns></returns>
        public ClassificationItem FindClassificationByFullyQualifiedName(string Name)
        {
            for (int i = Count, j = 0; j < i; j++)
            {
                // Depends on each item's ParentItem link, which this collection does not set.
                // Items without that link match on their bare Name.
                if ( _list[j].HierarchicalName.Equals(Name))
                    return _list[j];
            }
            return null;
        }

        #endregion

        #region IXmlReader
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ClassificationItem"))
            {
                ClassificationItem item = reader.ReadClassData<ClassificationItem>(NodeName);
                if (item != null)
                {
                    this._list.Add(item);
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
            writer.WriteStartElement("ClassificationItems");
            // Written in list order, ascending by ID, so a reload through Import keeps the order
            // that the binary search needs.
            foreach (ClassificationItem item in _list)
                item.WriteXml( writer );

            writer.WriteEndElement();
        }

        #endregion

        #region IEnumerable<ClassificationItem> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.</returns>
        public IEnumerator<ClassificationItem> GetEnumerator()
        {
            // Live list, so List<T> throws if it is changed during enumeration.
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion

    }
}
