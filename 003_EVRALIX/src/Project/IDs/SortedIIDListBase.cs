using System;
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.Project.IDs
{
    /// <summary>
    /// List of IID objects kept in ascending ID order so Find, Contains, Add and Remove can use
    /// binary search.
    /// </summary>
    public class SortedIIDListBase<T> : IEnumerable<T> where T : class, IID
    {
        /// <summary>
        /// Provides access to the underlying List structure, note that adding to this
        /// collection will bypass the sort and find algorithm, therefore this method
        /// should not be used.
        /// </summary>
        public List<T> List { get { return _list; } }
        readonly List<T> _list = new List<T>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="list">List to construct <b>SortedIIDList</b> from</param>
        public SortedIIDListBase(List<T> list)
        {
            // Items go in unsorted and are sorted once at the end, which is cheaper than a sorted
            // insert for each item.
            int count = list.Count;
            while (--count >= 0)
            {
                T item = list[count];
                NonSortedAdd(item);
            }
            Sort();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SortedIIDListBase()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="capacity">Initial capacity of the list</param>
        public SortedIIDListBase(int capacity)
        {
            _list.Capacity = capacity;
        }

        /// <summary>
        /// Index order is ID order only while the list stays sorted.
        /// </summary>
        public T this[int index] { get { return _list[index]; } }
        /// <summary>
        /// Determines whether an element is in the <see cref="SortedIIDListBase&lt;T&gt;"/>.
        /// </summary>
        /// <param name="ID">The object to locate in the <see cref="SortedIIDListBase&lt;T&gt;"/>
        /// list.</param>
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
            if(lo < _list.Count && _list[lo].ID == ID)
				return true;
			return false;
        }

        /// <summary>
        /// Determines whether an element is in the <see cref="SortedIIDListBase&lt;T&gt;"/>.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="SortedIIDListBase&lt;T&gt;"/>
        /// list.</param>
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
            // With several items sharing an ID, this returns the first of them.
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
            if(lo < _list.Count && _list[lo].ID == ID)
				return _list[lo];
			// if none was found then return null
			return null;
        }
        /// <summary>
        /// Gets the number of elements in the <see cref="SortedIIDListBase&lt;T&gt;"/>.
        /// </summary>
        public int Count { get { return _list.Count; } }

        /// <summary>
        /// Gets or sets the capacity of the <see cref="SortedIIDListBase&lt;T&gt;"/>.
        /// </summary>
        public int Capacity
        {
            get { return _list.Capacity; }
            set { _list.Capacity = value; }
        }

        /// <summary>
        /// Adds an item to the <see cref="SortedIIDListBase&lt;T&gt;"/> with a sortied insert.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="SortedIIDListBase&lt;T&gt;"/>.</param>
		/// <returns>
		/// True if the item was added, false if the item already existed in the list.
		/// </returns>
		public bool Add(T item)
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
		/// Adds the elements of the specified collection to the end of the <see cref="SortedIIDListBase&lt;T&gt;"/>.
		/// </summary>
		/// <param name="collection">Collection of objects to add to the list.</param>
		public void AddRange(IEnumerable<T> collection)
        {
            // Appends and then re-sorts the whole list, since the added items can carry any IDs.
            List.AddRange(collection);
            Sort();
        }

		/// <summary>
		/// Adds an item to the <see cref="SortedIIDListBase&lt;T&gt;"/>.
		/// </summary>
		/// <param name="item">The object to add to the <see cref="SortedIIDListBase&lt;T&gt;"/>.</param>
		public void NonSortedAdd(T item)
        {
            // Adds no order; Sort must be called before the next search.
            _list.Add(item);
        }

		/// <summary>
		/// Sorts the underlying <see cref="SortedIIDListBase&lt;T&gt;"/>.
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
		/// Removes the first occurrence of a specific object from the <see cref="SortedIIDListBase&lt;T&gt;"/>. 
		/// </summary>
		/// <param name="item">The object to remove from the <see cref="SortedIIDListBase&lt;T&gt;"/>.</param>
		/// <returns><b>True</b> if item is successfully removed; otherwise, <b>false</b>. 
		/// This method also returns <b>false</b> if item was not found in the <see cref="SortedIIDListBase&lt;T&gt;"/>.</returns>
		public bool Remove(T item)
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
            if(lo < _list.Count && _list[lo] == item)
			{
				_list.RemoveAt(lo);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes all items from the <see cref="SortedIIDListBase&lt;T&gt;"/>.
		/// </summary>
		public void Clear()
        {
            _list.Clear();
        }

		/// <summary>
		/// Returns an enumerator that iterates through the <see cref="SortedIIDListBase&lt;T&gt;"/>.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
        {
            return List.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)List).GetEnumerator();
        }
        /// <summary>
        /// Same ordering as the Sort delegate, usable where a Comparison is needed.
        /// </summary>
        internal static int CompareIIDByID(IID obj1, IID obj2)
        {
            return obj1.ID.CompareTo(obj2.ID);

        }
    }
}
