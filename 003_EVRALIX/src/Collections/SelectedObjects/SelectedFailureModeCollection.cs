/*
 * Maintains selected FailureModes in ascending ID order so that Contains, Find(int), Add and
 * Remove can each run a lower-bound binary search. Add inserts at the search position and Remove
 * deletes from it, so neither disturbs the order. NonSortedAdd appends blindly and leaves Sort to
 * the caller before later searches; AddRange appends and sorts in one step. Find(string) scans the
 * list linearly.
 */
using EVRALIX.Project.Design;
using System;
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.Collections.SelectedObjects
{
    public class SelectedFailureModeCollection : IEnumerable<FailureMode>
    {
        private readonly List<FailureMode> _list = [];

        public SelectedFailureModeCollection() { }

        public FailureMode this[int index] => _list[index];

        /// <summary>
        /// Trace with IDs [3, 6, 10] and ID 10: mid=1 holds 6 &lt; 10, so lower=2; mid=2 holds 10,
        /// so upper=2. The loop ends at index 2, which matches. For ID 11, lower reaches 3 ==
        /// count, so the result is false without indexing.
        /// </summary>
        public bool Contains(int ID)
        {
            // Use binary search because this list is sorted.

            int lower = 0;
            int mid;
            int count = _list.Count;
            int upper = count;

            while (lower < upper)
            {
                mid = lower + ((upper - lower) / 2);

                if (_list[mid].ID < ID)
                {
                    lower = mid + 1;
                }
                else
                {
                    upper = mid;
                }
            }

            return lower < count && _list[lower].ID == ID;
        }

        public bool Contains(FailureMode item)
        {
            return Contains(item.ID);
        }
        public FailureMode? Find(int ID)
        {
            // Use binary search because this list is sorted.

            int lower = 0;
            int mid;
            int count = _list.Count;
            int upper = count;

            while (lower < upper)
            {
                mid = lower + ((upper - lower) / 2);

                if (_list[mid].ID < ID)
                {
                    lower = mid + 1;
                }
                else
                {
                    upper = mid;
                }
            }

            return lower < count && _list[lower].ID == ID ? _list[lower] : null;
        }
#pragma warning disable CS8603 // Possible null reference return.
        /// <summary>
        /// Compares Name with case-sensitive String.Equals and returns the first hit by ID order.
        /// It returns null when none match, although the signature is non-nullable.
        /// </summary>
        public FailureMode Find(string name)
        {
            int count = _list.Count;
            for (int i = 0; i < count; i++)
            {
                if (_list[i].Name.Equals(name))
                {
                    return _list[i];
                }
            }

            return null;
        }
#pragma warning restore CS8603 // Possible null reference return.

        public int Count => _list.Count;

        /// <summary>
        /// Values smaller than Count make List&lt;T&gt; throw ArgumentOutOfRangeException.
        /// </summary>
        public int Capacity
        {
            get => _list.Capacity;
            set => _list.Capacity = value;
        }

        /// <summary>
        /// Returns false only when the slot already holds an object equal to item; a distinct
        /// object with the same ID goes in front of the existing one. An ID larger than every
        /// stored one gives slot == count, and the item is appended.
        /// </summary>
        public virtual bool Add(FailureMode item)
        {
            int objectID = item.ID;

            // Use binary search because this list is sorted.
            int lower = 0;
            int mid;
            int count = _list.Count;
            int upper = count;

            while (lower < upper)
            {
                mid = lower + ((upper - lower) / 2);

                if (_list[mid].ID < objectID)
                {
                    lower = mid + 1;
                }
                else
                {
                    upper = mid;
                }
            }

            if (lower < count && _list[lower] == item)
            {
                return false;
            }

            if (lower >= count)
            {
                _list.Add(item);
            }
            else
            {
                _list.Insert(lower, item);
            }
            return true;
        }

        /// <summary>
        /// Appends everything and then sorts once. Because the sort is unstable, entries with equal
        /// IDs can end up in any relative order.
        /// </summary>
        public virtual void AddRange(IEnumerable<FailureMode> collection)
        {
            _list.AddRange(collection);
            Sort();
        }

        /// <summary>
        /// The list may be unordered afterwards, and the binary searches in Contains, Find(int),
        /// Add and Remove then give unreliable answers until Sort runs.
        /// </summary>
        public virtual void NonSortedAdd(FailureMode item)
        {
            _list.Add(item);
        }
        public void Sort()
        {
            _list.Sort((o1, o2) => o1.ID.CompareTo(o2.ID));
        }

        /// <summary>
        /// Looks only at the lower-bound slot, so among several entries sharing an ID, only the
        /// first one can be removed by this search.
        /// </summary>
        public virtual bool Remove(FailureMode item)
        {
            int objectID = item.ID;

            // Use binary search because this list is sorted.
            int lower = 0;
            int mid;
            int count = _list.Count;
            int upper = count;

            while (lower < upper)
            {
                mid = lower + ((upper - lower) / 2);

                if (_list[mid].ID < objectID)
                {
                    lower = mid + 1;
                }
                else
                {
                    upper = mid;
                }
            }

            if (lower < count && _list[lower] == item)
            {
                _list.RemoveAt(lower);
                return true;
            }

            return false;
        }

        public virtual void Clear()
        {
            _list.Clear();
        }

        public IEnumerator<FailureMode> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_list).GetEnumerator();
        }

        /// <summary>
        /// Compares by ascending ID, the same key Sort uses.
        /// </summary>
        internal static int CompareIIDByID(FailureMode obj1, FailureMode obj2)
        {
            return obj1.ID.CompareTo(obj2.ID);
        }
    }
}
