/*
 * Keeps ParallelView objects in a list ordered by ascending HierID, so that lookup, insertion and
 * removal can binary-search on that key. Add and both Remove overloads set UpdateRequired, and
 * each set of that property raises UpdateStateChanged. ResetUpdateRequired clears the flag on the
 * collection and on each contained view without raising the event. NonSortedAdd, Read and
 * AddFromXml append without searching, so the searches depend on Sort being called before the next
 * lookup. The collection is stored through ProjectReader/ProjectWriter as a version, a count and
 * the objects, and in XML by letting each view write its own element.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Overlays
{
    public class ParallelViewCollection : IEnumerable, IDSISerializer
    {
        /// <summary>
        /// Add, AddRange and the Remove overloads set this through the property.
        /// ResetUpdateRequired writes the field directly, so clearing it there fires no
        /// UpdateStateChanged.
        /// </summary>
        private bool updateRequired;
        public event EventHandler? UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public bool UpdateRequired
        {
            get
            {
                return updateRequired;
            }
            set
            {
                updateRequired = value;
                // The event fires on every assignment, even when the value does not change, such
                // as setting true when it is already true.
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        public void ResetUpdateRequired()
        {
            updateRequired = false;
            int count = _list.Count;
            // Walks from the last index down to zero, and each view resets its own flag as well.
            while (--count >= 0)
            {
                _list[count].ResetUpdateRequired();
            }
        }
        // ************************************
        // ** PRIVATE DATA and CONSTRUCTORS **
        // ************************************

        // List is used due to the flexibility
        // It sacrifices some performance
        private readonly List<ParallelView> _list = new();

        /// <summary>
        /// Appends the items in reverse order without duplicate checks, then sorts once. Duplicate
        /// HierIDs in list are kept, and UpdateRequired is left unchanged.
        /// </summary>
        public ParallelViewCollection(List<ParallelView> list)
        {
            int count = list.Count;
            while (--count >= 0)
            {
                NonSortedAdd(list[count]);
            }
            Sort();
        }

        public ParallelViewCollection()
        {
        }

        public ParallelViewCollection(int capacity)
        {
            // Only presizes the backing list; a negative value makes List throw
            // ArgumentOutOfRangeException.
            _list.Capacity = capacity;
        }

        // ********************
        // ** Public Members **
        // ********************

        // Accessors
        public ParallelView this[int index]
        {
            get
            {
                return _list[index];
            }
        }

        /// <summary>
        /// Returns the backing list itself, so changes made through it bypass both the sort order
        /// and UpdateRequired.
        /// </summary>
        public List<ParallelView> List => _list;

        // Check for existance
        public bool Contains(int hierID)
        {
            // Lower-bound binary search: lower ends at the first index whose HierID is not less
            // than hierID, or at Count. With HierIDs [3, 7, 9] and hierID 7, middle 1 sets upper
            // to 1 and middle 0 sets lower to 1, so index 1 matches. For 8, lower stops at 2,
            // where 9 differs, so the result is false.
            int lower = 0;
            int middle, upper = _list.Count;
            int saveUpper = upper;
            while (lower < upper)
            {
                middle = lower + (upper - lower) / 2;
                if (_list[middle].HierID < hierID)
                {
                    lower = middle + 1;
                }
                else
                {
                    upper = middle;
                }
            }
            // saveUpper keeps the original Count, so a search that runs past the last element is
            // never indexed, and an empty list returns false.
            if ((lower < saveUpper) && (_list[lower].HierID == hierID))
            {
                return true;
            }
            return false;
        }

        // Check for existance
        public bool Contains(ParallelView item)
        {
            return Contains(item.HierID);
        }

        // Find
        public ParallelView? Find(int hierID)
        {
            // Same lower-bound search as Contains. Returns the first view with a matching HierID,
            // or null when there is none or the list is empty.
            int lower = 0;
            int middle, upper = _list.Count;
            int saveUpper = upper;
            while (lower < upper)
            {
                middle = lower + (upper - lower) / 2;
                if (_list[middle].HierID < hierID)
                {
                    lower = middle + 1;
                }
                else
                {
                    upper = middle;
                }
            }
            if ((lower < saveUpper) && (_list[lower].HierID == hierID))
            {
                return _list[lower];
            }
            return null;
        }

        // Size
        public int Count => _list.Count;

        // Size
        public int Capacity
        {
            get
            {
                return _list.Capacity;
            }
            set
            {
                _list.Capacity = value;
            }
        }

        // Add
        public bool Add(ParallelView item)
        {
            // With [3, 7, 9], HierID 8 ends at lower 2 and is inserted before 9. HierID 10 ends at
            // lower 3, equal to Count, and is appended. HierID 7 is rejected as a duplicate, and
            // the flag is not touched.
            int hierID = item.HierID;
            int lower = 0;
            int middle, upper = _list.Count;
            int oldUpper = upper;
            while (lower < upper)
            {
                middle = lower + (upper - lower) / 2;
                if (_list[middle].HierID < hierID)
                {
                    lower = middle + 1;
                }
                else
                {
                    upper = middle;
                }
            }
            if ((lower < oldUpper) && (_list[lower].HierID == hierID))
                return false;
            if (lower >= oldUpper)
                _list.Add(item);
            else
                _list.Insert(lower, item);
            UpdateRequired = true;
            return true;
        }

        public void AddRange(IEnumerable<ParallelView> collection)
        {
            // Appends without duplicate checks, then re-sorts the whole list. List.Sort is
            // unstable, so views that share a HierID can end up in any order.
            List.AddRange(collection);
            Sort();
            UpdateRequired = true;
        }

        public void NonSortedAdd(ParallelView item)
        {
            // Leaves both the order and UpdateRequired alone; call Sort before using any member
            // that searches.
            _list.Add(item);
        }

        public void Sort()
        {
            _list.Sort((o1, o2) => o1.HierID.CompareTo(o2.HierID));
        }

        // Remove
        public bool Remove(ParallelView item)
        {
            // Matches by HierID only, so a different object with the same HierID is removed.
            int hierID = item.HierID;
            int lower = 0;
            int middle, upper = _list.Count;
            int saveUpper = upper;
            while (lower < upper)
            {
                middle = lower + (upper - lower) / 2;
                if (_list[middle].HierID < hierID)
                {
                    lower = middle + 1;
                }
                else
                {
                    upper = middle;
                }
            }
            if ((lower < saveUpper) && (_list[lower].HierID == hierID))
            {
                // Removes only the first view with that HierID; other views with the same HierID
                // stay in the list.
                _list.RemoveAt(lower);
                UpdateRequired = true;
                return true;
            }
            return false;
        }

        // Remove
        public bool Remove(int hierID)
        {
            int lower = 0;
            int middle, upper = _list.Count;
            int saveUpper = upper;
            while (lower < upper)
            {
                middle = lower + (upper - lower) / 2;
                if (_list[middle].HierID < hierID)
                {
                    lower = middle + 1;
                }
                else
                {
                    upper = middle;
                }
            }
            if ((lower < saveUpper) && (_list[lower].HierID == hierID))
            {
                _list.RemoveAt(lower);
                UpdateRequired = true;
                return true;
            }
            return false;
        }

        public void Clear()
        {
            // Empties the list without touching UpdateRequired or raising UpdateStateChanged.
            _list.Clear();
        }

        public static explicit operator ParallelViewCollection(List<ParallelView> list)
        {
            // Goes through Add, so the result is sorted, any repeat of a HierID is dropped, and
            // UpdateRequired is true whenever something was added.
            var collection = new ParallelViewCollection();
            foreach (ParallelView i in list)
            {
                collection.Add(i);
            }
            return collection;
        }

        public static explicit operator List<ParallelView>(ParallelViewCollection list)
        {
            // Hands back the internal list, not a copy.
            return list.List;
        }

        // ***********************
        // ** Private Functions **
        // ***********************

        // Compare function
        internal static int CompareIIDByID(ParallelView obj1, ParallelView obj2)
        {
            // Orders by ascending HierID, the same comparison that Sort uses.
            return obj1.HierID.CompareTo(obj2.HierID);
        }

        // File Version
        private static readonly short FILEVER = 100;

        // **************
        // ** File I/O **
        // **************
        public void Read(ProjectReader reader)
        {
            // The stored version is read and discarded, so every version is read with the same
            // layout.
            _ = reader.ReadInt16();

            int _count = reader.ReadInt32();

            // Read each record into the collection
            while (--_count >= 0)
            {
                // Null objects are skipped, so the collection can hold fewer views than the stored
                // count. Appended items are not sorted here.
                ParallelView? parallelView = reader.ReadObject<ParallelView>();
                if (parallelView != null) _list.Add(parallelView);
            }
        }

        public int Write(ProjectWriter writer)
        {
            int size = 0;

            writer.Write(FILEVER);

            int listCount = _list.Count;
            writer.Write(listCount);
            for (int i = 0; i < listCount; ++i)
            {
                size += writer.WriteObject(_list[i]);
            }
            // The extra 6 matches the short version (2 bytes) and the int count (4 bytes) written
            // before the objects. The rest sums what WriteObject reports for each view.
            return size + 6;
        }
        // ***********************
        // ** XML Load and Save **
        // ***********************

        public void AddFromXml(MlReader reader, string NodeName)
        {
            // Appends without sorting or duplicate checks.
            _list.Add(reader.ReadClassData<ParallelView>(NodeName));
        }

        public void WriteXml(XmlWriter writer)
        {
            int count = _list.Count;
            for (int i = 0; i < count; ++i)
            {
                // Each view writes its own element and nothing wraps them, so any enclosing
                // element is up to the caller.
                _list[i].WriteXml(writer);
            }
        }

        // ***********************################
        // ** IEnumerator and IEnumerable
        // ***********************################

        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable) _list).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable) _list).GetEnumerator();
        }
    }
}
