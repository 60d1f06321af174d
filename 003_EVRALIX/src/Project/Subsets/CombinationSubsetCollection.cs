using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Subsets
{
    /// <summary>
    /// Combination subsets are the subsets that are created by doing the product
    /// of two or more different subsets.
    /// </summary>
    public class CombinationSubsetCollection : IEnumerable<CombinationSubset>, IDisposable, IXmlReader, IDSISerializer
    {
        /// <summary>
        /// Kept in ascending ID order so Contains, Find(int), Add and Remove can binary search;
        /// Import, Read and NonSortedAdd append unsorted and need Sort afterwards.
        /// </summary>
        private readonly List<CombinationSubset> _list = new();

        /// <summary>
        /// A flag to indicate an update is required.
        /// </summary>
        private bool updateRequired = false;
        /// <summary>
        /// An event that indicates the calculation state of the object has changed.
        /// </summary>
        public event EventHandler? UpdateStateChanged;
        /// <summary>
        /// A method to throw the state changed event.>
        /// </summary>
        /// <param name="e">The event args.</param>
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// An event that indicates the collection has changed.
        /// </summary>
        public event EventHandler? CollectionChanged;

        /// <summary>
        /// A method to throw the collection changing event if it's enabled.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        private void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// True if the project component has changed.
        /// </summary>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                // Unlike AbstractSubset, the event fires on every set, even when the value is
                // unchanged.
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// A function to reset the update state to false.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }


        #region dispose functions
        /// <summary>
        /// A public method to release resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of resources.
        /// </summary>
        /// <param name="disposing">True if you wish to dispose of the objects' resources.</param>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // remove all event listeners
                if (UpdateStateChanged != null)
                {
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
            }
        }
        #endregion

        /// <summary>
        /// Creates an instance of a CombinationSubsetCollection.
        /// </summary>
        public CombinationSubsetCollection() { }

        /// <summary>
        /// Access an element in the collection.
        /// </summary>
        public CombinationSubset this[int index]
        {
            // The index is a position in ID order, not an ID.
            get { return _list[index]; }
        }

        /// <summary>
        /// Returns true if the source item is contained in the CombinationSubsetCollection.
        /// </summary>
        /// <param name="ID">ID to look for.</param>
        /// <returns>True if found.</returns>
        public bool Contains(int ID)
        {
            // first do a binary search (this is why we want to keep the sourceItems in ID sorted)
            int first = 0;
            int count = _list.Count;
            int middle;
            int last = count;
            while (first < last)
            {
                // Written this way rather than (first + last) / 2 so the sum cannot overflow.
                middle = first + (last - first) / 2;
                if (_list[middle].ID < ID)
                {
                    first = middle + 1;
                }
                else last = middle;
            }
            // The loop ends at the first position whose ID is not less than the target, e.g. IDs
            // 1000, 1002, 1005 searched for 1002 leave first = 1; first == count means every ID is
            // smaller.
            if (first < count && _list[first].ID == ID) return true;
            return false;
        }

        /// <summary>
        /// Returns true if the source item is contained in the CombinationSubsetCollection.
        /// </summary>
        /// <param name="item">The source item to look for.</param>
        /// <returns>True if found.</returns>
        public bool Contains(CombinationSubset item)
        {
            return Contains(item.ID);
        }

        /// <summary>
        /// Returns the CombinationSubset if it exists otherwise return null.
        /// </summary>
        /// <param name="ID">The ID to find.</param>
        /// <returns>The event if found.</returns>
        public CombinationSubset? Find(int ID)
        {
            // first do a binary search (this is why we want to keep the sourceItems in ID sorted)
            int first = 0;
            int count = _list.Count;
            int middle;
            int last = count;
            while (first < last)
            {
                middle = first + (last - first) / 2;
                if (_list[middle].ID < ID)
                {
                    first = middle + 1;
                }
                else last = middle;
            }
            if (first < count && _list[first].ID == ID) return _list[first];
            return null;
        }

        /// <summary>
        /// A method to locate a subset in the collection with a given name,
        /// </summary>
        /// <param name="name">The name of the subset.</param>
        /// <returns>The subset or null.</returns>
        public CombinationSubset? Find(string name)
        {
            int count = _list.Count;
            for (int i = 0; i < count; i++)
            {
                // Linear scan with case-sensitive ordinal comparison; the first match in ID order
                // wins, and a null name never matches.
                if (_list[i].Name.Equals(name)) return _list[i];
            }
            return null;
        }

        /// <summary>
        /// The number of subsets in the collection.
        /// </summary>
        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// The capacity of the underlying structure.
        /// </summary>
        public int Capacity
        {
            get { return _list.Capacity; }
            // Setting a value below Count makes List<T> throw ArgumentOutOfRangeException.
            set { _list.Capacity = value; }
        }

        /// <summary>
        /// Add a subset.
        /// </summary>
        /// <param name="item">The subset to add.</param>
        /// <returns>True if the subset was added, false otherwise.</returns>
        public virtual bool Add(CombinationSubset item)
        {
            // binary search of the list to locate the insert position
            int ID = item.ID;
            int first = 0;
            int middle;
            int count = _list.Count;
            int last = count;
            while (first < last)
            {
                middle = first + (last - first) / 2;
                if (_list[middle].ID < ID)
                {
                    first = middle + 1;
                }
                else last = middle;
            }
            // Only the entry at the lower-bound position is compared, and by ==, so another entry
            // with the same ID that is not == to item is not rejected and item is inserted before
            // it.
            if (first < count && _list[first] == item)
            {
                return false; // item is already in the list.
            }
            // Inserting at the lower bound keeps the list in ascending ID order.
            if (first >= count) _list.Add(item);
            else _list.Insert(first, item);
            // CollectionChanged is raised before UpdateStateChanged.
            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
            return true;
        }

        /// <summary>
        /// A method to create a new combination subset with a unique ID.
        /// </summary>
        /// <param name="name">The subset name.</param>
        /// <param name="description">The subset description.</param>
        /// <param name="rootFailureType">The subset root failure type.</param>
        /// <returns>The new subset.</returns>
        public CombinationSubset AddNewCombinationSubset(string name, string description, SubsetRootFailureType rootFailureType)
        {
            // GetNextID is above every ID in a sorted list, so Add appends and the result of Add
            // need not be checked.
            CombinationSubset combinationSubset = new(GetNextID(), name, description, rootFailureType);
            Add(combinationSubset);
            return combinationSubset;
        }

        /// <summary>
        /// A private function to locate the next unique ID for a new combination subset.
        /// </summary>
        /// <returns>The minimum ID.</returns>
        private int GetNextID()
        {
            // IDs start at 1000 and continue from the last, highest ID; gaps left by removals are
            // not reused. Empty list gives 1000, last ID 1004 gives 1005, last ID 5 gives 1000.
            int count = 1000;
            if (_list.Count > 0)
            {
                if (_list[Count - 1].ID >= count)
                {
                    count = _list[Count - 1].ID + 1;
                }
            }
            return count;
        }


        /// <summary>
        /// Adds the elements of a collection to the end of this list.
        /// </summary>
        /// <param name="collection">The collection that should be appended to this one.</param>
        public virtual void AddRange(IEnumerable<CombinationSubset> collection)
        {
            // Neither CollectionChanged nor UpdateRequired is raised here.
            _list.AddRange(collection);
            // if the class is in an indeterminant state, then we should step through the list and
            // resort it to keep the array in a valid state.
            Sort();
        }

        /// <summary>
        /// Appends an item to the end of the list. DOES NOT CHECK FOR SORT ORDER. This is to be
        /// used when rebuilding the collection from a file.
        /// </summary>
        /// <param name="item">The object to add.</param>
        public virtual void NonSortedAdd(CombinationSubset item)
        {
            // No sorting and no events; Sort must run before any binary-search member is used.
            _list.Add(item);
        }

        /// <summary>
        /// A method to resort all the events in the event of a class change.
        /// </summary>
        public void Sort()
        {
            // List.Sort is not stable, so entries sharing an ID may change relative order.
            _list.Sort((o1, o2) => { return o1.ID.CompareTo(o2.ID); });
        }

        /// <summary>
        /// Removes a subset from the collection. 
        /// </summary>
        /// <param name="item">The subset to remove.</param>
        /// <returns>True if the item was found and removed, false otherwise.</returns>
        public virtual bool Remove(CombinationSubset item)
        {
            int ID = item.ID;
            int first = 0;
            int middle;
            int count = _list.Count;
            int last = count;
            while (first < last)
            {
                middle = first + (last - first) / 2;
                if (_list[middle].ID < ID)
                {
                    first = middle + 1;
                }
                else last = middle;
            }
            // Same lower-bound match as Add: only the entry at that position is removed, and only
            // if it is == to item.
            if (first < count && _list[first] == item)
            {
                _list.RemoveAt(first);
                OnCollectionChanged(EventArgs.Empty);
                UpdateRequired = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A method to clear the collection. WARNING doesn't sever the components.
        /// </summary>
        public virtual void Clear()
        {
            // Raises no events and does not dispose the removed subsets or detach their handlers.
            _list.Clear();
        }

        /// <summary>
        /// A method to get an enumerator.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<CombinationSubset> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #region data reading and writing functions
        /// <summary>
        /// A function to read subsets from an XML document.
        /// </summary>
        /// <param name="reader">The XML document.</param>
        /// <param name="NodeName">The node name.</param>
        /// <returns>True if the node was found and imported.</returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // Appended without sorting or events, so Sort is needed once all nodes are imported.
            if (NodeName.Equals("CombinationSubset")) 
            {
                // create new combination subset and read data
                _list.Add(reader.ReadClassData<CombinationSubset>(NodeName));
            }
            else
            {
                // Tells the caller this node belongs to someone else.
                return false;
            }
            return true;
        }

        /// <summary>
        /// A method to write all the subsets to an XML document.
        /// </summary>
        /// <param name="writer">The XML document.</param>
        /// <param name="NodeName">The name of the node to write.</param>
        public void WriteXml(XmlWriter writer, string NodeName)
        {
            // All subsets are written inside one wrapping element, in list order.
            writer.WriteStartElement(NodeName);
            foreach (CombinationSubset subset in _list)
            {
                subset.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// A method to read the data from a project reader (binary).
        /// </summary>
        /// <param name="reader">The reader object.</param>
        public void Read(ProjectReader reader)
        {
            // Version of File Reader -------------
            reader.ReadInt16();
            //-------------------------------------
            int count = reader.ReadInt32();
            // Objects come back in file order and are appended unsorted; entries read as null are
            // skipped, so Count can end up smaller than count.
            for (int i = 0; i < count; i++)
            {
                CombinationSubset? subset = reader.ReadObject<CombinationSubset>();
                if (subset != null) _list.Add(subset);
            }
        }

        // The version of the class for binary serialization.
        static readonly short FILEVER = 100;

        /// <summary>
        /// A method to write the data to the stream
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <returns>The number of bytes written.</returns>
        public int Write(ProjectWriter writer)
        {
            // The version, the count and then each object must stay in the order Read consumes
            // them.
            writer.Write(FILEVER);
            int bytes = 0;
            int count = _list.Count;
            writer.Write(count);
            for (int i = 0; i < count; i++)
            {
                bytes += writer.WriteObject(_list[i]);
            }
            // 2 bytes for the version plus 4 for the count plus what WriteObject reports, e.g.
            // three subsets of 20 bytes each give 66.
            return 2 + 4 + bytes;
        }
        #endregion
    }
}
