using System;
using System.Collections;
using System.Collections.Generic;
using EVRALIX.Serialization;

namespace EVRALIX.Project.IDs
{
    /// <summary>
    /// Sorted-by-ID list, like SortedIIDListBase, that can also read and write itself in the
    /// project file.
    /// </summary>
    public class SortedIIDList<T> : IEnumerable<T>, IDSIEmbeddedSerializer where T : class, IID, IDSISerializer, IDSIEmbeddedSerializer, new()
    {
        /// <summary>
        /// Provides access to the underlying List structure, note that adding to this
        /// collection will bypass the sort and find algorithm, therefore this method
        /// should not be used.
        /// </summary>
        public List<T> List { get { return _list; } }
        /// <summary>
        /// Not assigned in the constructor, so the capacity constructor's replacement list is the
        /// one kept.
        /// </summary>
        readonly List<T> _list = [];

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="list">List to construct <b>SortedIIDList</b> from</param>
        public SortedIIDList(List<T> list)
        {
            // Builds unsorted and sorts once; NonSortedAdd drops null items from the source list.
            int count = list.Count;
            while (--count >= 0)
            {
                NonSortedAdd(list[count]);
            }
            Sort();
        }

        public SortedIIDList() { }

        /// <summary>
        /// Constructor that initialized the _list member with a pre-determined capacity.
        /// </summary>
        public SortedIIDList(int Capacity)
        {
            // Replaces the field's initial empty list with one of the requested capacity.
            _list = new List<T>(Capacity);
        }

        public T this[int index] { get { return _list[index]; } }
        /// <summary>
        /// Determines whether an element is in the SortedIIDList&lt;T&gt;.
        /// </summary>
        /// <param name="ID">The object to locate in the SortedIIDList&lt;T&gt;.</param>
        public bool Contains(int ID)
        {
            // binary search of the list array using the search following algorithm, which is a
            // slightly optimized version of the algorithm use in the c# List to find an element
            int lo = 0, mid;
            // Lower-bound search on ID; lo ends at the first item whose ID is not below the
            // target.
            int hi = _list.Count;
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (_list[mid].ID < ID)
                    lo = mid + 1;
                else
                    hi = mid;
            }

            // if element has been found the return the id
            if (lo < _list.Count && _list[lo].ID == ID)
                return true;
            return false;
        }

        /// <summary>
        /// Determines whether an element is in the SortedIIDList&lt;T&gt;.
        /// </summary>
        /// <param name="item">The object to locate in the SortedIIDList&lt;T&gt;.</param>
        public bool Contains(T item)
        {
            return Contains(item.ID);
        }
        /// <summary>
        /// Searches for the element with the matching ID.
        /// </summary>
        /// <param name="ID">The integer ID of the element to locate.</param>
        /// <returns>The matching object, or <b>NULL</b> if no matching element is
        /// found.</returns>
        public T Find(int ID)
        {
            // binary search of the list array using the search following algorithm, which is a
            // slightly optimized version of the algorithm use in the c# List to find an element
            int lo = 0, mid;
            int hi = _list.Count;
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (_list[mid].ID < ID)
                    lo = mid + 1;
                else
                    hi = mid;
            }

            // if element has been found the return the id
            if (lo < _list.Count && _list[lo].ID == ID)
                return _list[lo];
            // if none was found then return null
            return null;
        }
        /// <summary>
        /// Searches for the element with the matching name.
        /// </summary>
        /// <param name="name">The name of the element to locate.</param>
        /// <returns>The matching object, or <b>NULL</b> if no matching element is
        /// found.</returns>
        public T Find(string name)
        {
            // Linear scan, since the list is ordered by ID and not by name; the first match in ID
            // order wins. Throws if an item's Name is null.
            int count = _list.Count;
            for (int i = 0; i < count; i++)
            {
                if (_list[i].Name.Equals(name))
                    return _list[i];
            }
            // if none was found then return null
            return null;
        }

        /// <summary>
        /// Gets the number of elements in the <see cref="SortedIIDList&lt;T&gt;"/>.
        /// </summary>
        public int Count { get { return _list.Count; } }

        /// <summary>
        /// Gets or sets the capacity of the <see cref="SortedIIDList&lt;T&gt;"/>.
        /// </summary>
        public int Capacity
        {
            get { return _list.Capacity; }
            set { _list.Capacity = value; }
        }

        /// <summary>
        /// Adds an item to the <see cref="SortedIIDList&lt;T&gt;"/> with a sortied insert.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="SortedIIDList&lt;T&gt;"/>.</param>
		/// <returns>
		/// True if the item was added, false if the item already existed in the list.
		/// </returns>
        public virtual bool Add(T item)
        {
            int id = item.ID;

            // binary search of the list array using the search following algorithm, which is a
            // slightly optimized version of the algorithm use in the c# List to find an element
            int lo = 0, mid;
            // lo is the first position whose ID is not below id, which is also the sorted insert
            // point.
            int hi = _list.Count;
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (_list[mid].ID < id)
                    lo = mid + 1;
                else
                    hi = mid;
            }

			// if element has been found the return the id
			if (lo < _list.Count && _list[lo] == item)
			{
				return false;
			}
			if (lo >= _list.Count)
				_list.Add(item);
			else
				_list.Insert(lo, item);
			return true;
        }

        /// <summary>
        /// Adds the elements of the specified collection to the end of the <see cref="SortedIIDList&lt;T&gt;"/>.
        /// </summary>
        /// <param name="collection">Collection of objects to add to the list.</param>
        public virtual void AddRange(IEnumerable<T> collection)
        {
            // Appends and then re-sorts the whole list, since the added items can carry any IDs.
            List.AddRange(collection);
            Sort();
        }

        /// <summary>
        /// Adds an item to the <see cref="SortedIIDList&lt;T&gt;"/>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="SortedIIDList&lt;T&gt;"/>.</param>
        public virtual void NonSortedAdd(T item)
        {
            // Null items are silently ignored here, unlike in SortedIIDListBase.
            if (item != null)
                _list.Add(item);
        }

        /// <summary>
        /// Adds the elements of the specified collection to the end of the
        /// <see cref="SortedIIDListBase&lt;T&gt;"/> without sorting the list.
        /// This method calls the underlying List's AddRange method without sorting the list.
        /// <b>Sort</b> must still be called afterwards.
        /// </summary>
        /// <param name="collection">Collection of objects to add to the list.</param>
        public virtual void NonSortedAddRange(IEnumerable<T> collection)
        {
            // Null items are not filtered here, unlike NonSortedAdd, and Sort must be called
            // before searching.
            List.AddRange(collection);
            return;
        }

        /// <summary>
        /// Sorts the underlying <see cref="SortedIIDList&lt;T&gt;"/>.
        /// This is necessary after using the <b>NonSortedAdd(IID item)</b> method.
        /// </summary>
        public void Sort()
        {
            // Sorts only by ID. List.Sort is not stable, so items with equal IDs may swap places.
            _list.Sort(delegate (T o1, T o2)
            {
                return o1.ID.CompareTo(o2.ID);
            });
        }

        /// <summary>
		/// Removes the element at the specified index.
		/// </summary>
        public virtual void RemoveAt(int index)
        {
            // Removing by index keeps the list in order, so no re-sort is needed.
            _list.RemoveAt(index);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="SortedIIDList&lt;T&gt;"/>. 
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="SortedIIDList&lt;T&gt;"/>.</param>
        /// <returns><b>True</b> if item is successfully removed; otherwise, <b>false</b>. 
        /// This method also returns <b>false</b> if item was not found in the <see cref="SortedIIDList&lt;T&gt;"/>.</returns>
        public virtual bool Remove(T item)
        {
            int id = item.ID;
            // binary search of the list array using the search following algorithm, which is a
            // slightly optimized version of the algorithm use in the c# List to find an element
            int lo = 0, mid;
            // Same lower-bound search as Add; only the first item with this ID is compared.
            int hi = _list.Count;
            while (lo < hi)
            {
                mid = lo + (hi - lo) / 2;
                if (_list[mid].ID < id)
                    lo = mid + 1;
                else
                    hi = mid;
            }

            // if element has been found the return the id
            if (lo < _list.Count && _list[lo] == item)
            {
                _list.RemoveAt(lo);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes all elements.
        /// </summary>
        public virtual void Clear()
        {
            _list.Clear();
        }
        /// <summary>
        /// Reads the object in old format
        /// </summary>
        internal static SortedIIDList<T> Read(ProjectReader reader)
        {
            // The version value is read only to advance the stream; it does not change how the
            // rest is parsed.
            int FileVer = reader.ReadInt16();
            int count = reader.ReadInt32();
            // count presizes the list; any nulls returned by ReadObject are dropped, so Count can
            // end up smaller.
            SortedIIDList<T> newList = new SortedIIDList<T>(count);
            for (int i = 0; i < count; i++)
            {
                T obj = reader.ReadObject<T>();
                if (obj != null)
                    newList.NonSortedAdd(obj);
            }
            // The file order is not trusted to be sorted, so the list is re-sorted after loading.
            newList.Sort();
            return newList;
        }

        /// <summary>
        /// Reads the object in new format, for program objects
        /// </summary>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            // The version is read only to advance the stream, and must mirror WriteEmbeddedFormat.
            int FileVer = reader.ReadInt16();
            int count = reader.ReadInt32();
            // Setting Capacity throws if count is below the current Count, so this expects an
            // empty list.
            _list.Capacity = count;
            for (int i = 0; i < count; i++)
            {
                T obj = reader.ReadObject<T>();
                if (obj != null)
                    _list.Add(obj);
            }
            Sort();
            return;
        }
        /// <summary>
        /// Written as an Int16 ahead of the count; Read and ReadEmbeddedFormat read the same field
        /// first.
        /// </summary>
        private static readonly Int16 FILEVER = 100;
        private static readonly Int16 EmbeddedFILEVER = 100;

        internal int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int written = 0;
            int count = _list.Count;
            writer.Write(count);
            for (int i = 0; i < count; i++)
            {
                written += writer.WriteObject(_list[i]);
            }
            // 6 is the header size: the 2-byte version plus the 4-byte count. Example: three
            // objects of 10 bytes each return 36.
            return 6 + written;
        }
        /// <summary>
		/// Function to write object that is referenced within another object.
		/// </summary>
		public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            int written = 0;
            int count = _list.Count;
            writer.Write(count);
            for (int i = 0; i < count; i++)
            {
                written += writer.WriteEmbeddedObject(_list[i]);
            }
            // Same layout as Write: a 2-byte version and a 4-byte count, then the objects' own
            // byte totals.
            return 6 + written;
        }

        /// <summary>
        /// Converts a standard List object into a SortedIIDList object
        /// </summary>
        /// <param name="list">List container to convert to <b>SortedIIDList</b></param>
        /// <returns>The new <b>SortedIIDList</b> object</returns>
        public static explicit operator SortedIIDList<T>(List<T> list)
        {
            // Uses the sorted Add, so the result is ordered, and a repeated reference to the same
            // object is stored once.
            var newlist = new SortedIIDList<T>();
            foreach (T item in list)
            {
                newlist.Add(item);
            }
            return newlist;
        }
        /// <summary>
        /// Converts a SortedIIDList into a standard List object
        /// </summary>
        /// <param name="list">SortedIIDList object to convert</param>
        /// <returns>The new List object</returns>
        public static explicit operator List<T>(SortedIIDList<T> list)
        {
            // Returns the internal list itself, so changes to it affect this instance and can
            // break the ordering.
            return list.List;
        }


        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="SortedIIDList&lt;T&gt;"/>.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)List).GetEnumerator();
        }

        internal static int CompareIIDByID(IID obj1, IID obj2)
        {
            return obj1.ID.CompareTo(obj2.ID);

        }

    }
}
