/*
 * Keeps SelectionSet objects in a list sorted by ascending ID, so that lookups, adds and removes
 * can binary-search for an ID. Add and Remove raise CollectionChanged and set UpdateRequired.
 * AddRange, NonSortedAdd, Clear and the two readers change the list without raising either. The
 * collection can be saved as XML, wrapping each set's own element, or in the binary project format
 * as a version, a count and the objects.
 */
using EVRALIX.Collections;
using EVRALIX.Workbench;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Subsets
{
    public class SelectionSetCollection : IEnumerable<SelectionSet>, IDisposable, IXmlReader, IDSISerializer
    {
        /// <summary>
        /// Written first by Write and read back but not checked by Read.
        /// </summary>
        private static readonly short FILEVER = 100;
        
        private bool updateRequired;

        public event EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public event EventHandler CollectionChanged;

        private void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Every set raises UpdateStateChanged, even when the value is unchanged.
        /// </summary>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }

        private List<SelectionSet> _list = new List<SelectionSet>();

        public SelectionSetCollection()
        {
        }

        #region IDisposable Implementation ------------------
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches every subscriber of both events so the collection no longer holds their
        /// targets.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler del in UpdateStateChanged.GetInvocationList()!.Cast<EventHandler>())
                    {
                        UpdateStateChanged -= del;
                    }
                }
                if (CollectionChanged != null)
                {
                    foreach (EventHandler del in CollectionChanged.GetInvocationList()!.Cast<EventHandler>())
                    {
                        CollectionChanged -= del;
                    }
                }
            }
        }
        #endregion

        #region Properties ---------------------------------
        public SelectionSet this[int index] => _list[index];
        #endregion

        #region Public Methods ----------------------------
        /// <summary>
        /// Binary search for the lowest index whose ID is not below ID; it is correct only while
        /// the list is sorted by ID. Example: IDs [1000, 1003, 1007] and ID 1003 end with lo 1, a
        /// match; ID 1004 ends with lo 2, whose ID is 1007, so the result is false.
        /// </summary>
        public bool Contains(int ID)
        {
            int lo = 0;
            int hi = _list.Count;
            while (lo < hi)
            {
                int m = lo + (hi - lo) / 2;
                if (_list[m].ID < ID)
                {
                    lo = m + 1;
                }
                else
                {
                    hi = m;
                }
            }

            // Did we find the right portion?
            if (lo < _list.Count && _list[lo].ID == ID)
                return true;
            else
                return false;
        }

        public bool Contains(SelectionSet item)
        {
            return Contains(item.ID);
        }

        public SelectionSet Find(int ID)
        {
            int lo = 0;
            int hi = _list.Count;
            while (lo < hi)
            {
                int m = lo + (hi - lo) / 2;
                if (_list[m].ID < ID)
                {
                    lo = m + 1;
                }
                else
                {
                    hi = m;
                }
            }

            // Did we find the right portion?
            if (lo < _list.Count && _list[lo].ID == ID)
                return _list[lo];
            else
                return null;
        }

        /// <summary>
        /// Linear scan in ID order that returns the first set whose Name matches exactly (ordinal,
        /// case-sensitive); null if none does.
        /// </summary>
        public SelectionSet Find(string name)
        {
            for (int i = 0, n = _list.Count; i < n; i++)
            {
                if (_list[i].Name.Equals(name))
                {
                    return _list[i];
                }
            }
            return null;
        }

        /// <summary>
        /// get the count of elements
        /// </summary>
        public int Count => _list.Count;

        /// <summary>
        /// Get/Set the initial capacity of the collection
        /// </summary>
        public int Capacity
        {
            get { return _list.Capacity; }
            set { _list.Capacity = value; }
        }

        /// <summary>
        /// Add an item, keeping the list sorted by ID
        /// </summary>
        /// <param name="item"></param>
        public virtual bool Add(SelectionSet item)
        {
            // Same lower-bound search as Contains, so lo is where an item with this ID belongs.
            int ID = item.ID;
            int lo = 0;
            int hi = _list.Count;
            while (lo < hi)
            {
                int m = lo + (hi - lo) / 2;
                if (_list[m].ID < ID)
                {
                    lo = m + 1;
                }
                else
                {
                    hi = m;
                }
            }

            // Did we find the right portion?
            if (lo < _list.Count && _list[lo] == item)
                return false;  // this scenario safely bypasses the "UpdateRequired" trigger

            // Insert the item into the list
            if (lo >= _list.Count)
                _list.Add(item);
            else
                _list.Insert(lo, item);

            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
            return true;
        }

        public SelectionSet AddNewSelectionSet(string name, string description, SelectionSetItemType itemType, SelectionSetCompileType compileType)
        {
            SelectionSet newSelectionSet = new SelectionSet(GetNextID(), name, description, itemType, compileType);
            Add(newSelectionSet);
            return newSelectionSet;
        }

        /// <summary>
        /// Gives 1000, or one more than the last (largest) ID once that reaches 1000. Example:
        /// empty list gives 1000, last ID 1005 gives 1006, last ID 500 gives 1000. This depends on
        /// the list being sorted.
        /// </summary>
        private int GetNextID()
        {
            // Find next ID
            int idbanding = 1000;
            if (_list.Count > 0 && _list[Count-1].ID >= idbanding)
            {
                idbanding = _list[Count-1].ID + 1;
            }

            return idbanding;
        }

        /// <summary>
        /// Appends and re-sorts in one pass; raises no events and leaves UpdateRequired unchanged.
        /// </summary>
        public virtual void AddRange(IEnumerable<SelectionSet> collection)
        {
            _list.AddRange(collection);
            Sort();
        }

        /// <summary>
        /// add an item that does NOT have a unique ID
        /// REMEMBER TO CALL  SORT()  after using this
        /// </summary>
        /// <param name="item"></param>
        public virtual void NonSortedAdd(SelectionSet item)
        {
            _list.Add(item);
        }

        /// <summary>
        /// List.Sort is not stable, so sets sharing an ID may change their relative order.
        /// </summary>
        public void Sort()
        {
            // Sort the list by ID
            _list.Sort((o1, o2) => o1.ID.CompareTo(o2.ID));
        }

        /// <summary>
        /// This method removes an element, but since ID's don't have to be sequential, it doesn't change them.
        /// </summary>
        /// <param name="item"></param>
        public virtual bool Remove(SelectionSet item)
        {
            int ID = item.ID;
            int lo = 0;
            int hi = _list.Count;
            while (lo < hi)
            {
                int m = lo + (hi - lo) / 2;
                if (_list[m].ID < ID)
                {
                    lo = m + 1;
                }
                else
                {
                    hi = m;
                }
            }

            // Did we find the right portion?
            if (lo < _list.Count && _list[lo] == item)
            {
                _list.RemoveAt(lo);
                OnCollectionChanged(EventArgs.Empty);
                UpdateRequired = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises no CollectionChanged and leaves UpdateRequired unchanged.
        /// </summary>
        public virtual void Clear()
        {
            _list.Clear();
        }
       #endregion

        #region IEnumerable Implementation --------
        public IEnumerator<SelectionSet> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        #endregion

        #region IXMLReader Implementation ------------------------------
        /// <summary>
        /// Only "SelectionSet" nodes are accepted; any other name returns false. Sets are appended
        /// in document order without sorting, so the ID lookups assume the XML already lists them
        /// by ascending ID.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("SelectionSet"))
                _list.Add(reader.ReadClassData<SelectionSet>(NodeName));
            else
                return false;
            return true;
        }

        public void WriteXml(XmlWriter writer, string NodeName)
        {
            writer.WriteStartElement(NodeName);
            foreach (SelectionSet selectionSet in _list)
            {
                selectionSet.WriteXml(writer);
            }
            writer.WriteEndElement();
        }
        #endregion

        #region IDSISerializer Implementation ------------------------------
        /// <summary>
        /// Layout: Int16 version (ignored), Int32 count, then count objects. A null object is
        /// skipped, so the list can end up shorter than count. Items are appended as read, without
        /// sorting.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            // Read the version number
            reader.ReadInt16();  // for version in the future

            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                SelectionSet o = reader.ReadObject<SelectionSet>();
                if (o != null)
                    this._list.Add(o);
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int bytesWritten = 0;
            int count = _list.Count;
            writer.Write(count);

            for (var i = 0; i < count; i++)
                bytesWritten += writer.WriteObject(_list[i]);   // WriteObject returns # of bytes written

            // The 6 covers the 2-byte version plus the 4-byte count. Example: three sets of 40
            // bytes each give 6 + 120 = 126.
            return 6 + bytesWritten;
        }
        #endregion
    }
}
