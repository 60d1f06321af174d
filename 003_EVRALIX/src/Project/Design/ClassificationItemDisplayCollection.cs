namespace EVRALIX.Project.Design
{
    /// <summary>
    /// A collection that uses binary search to index distiguishing ClassificationItems and quickly 
    /// find an item by its index. Ensures that all items have a unique index.
    /// </summary>
    public class ClassificationItemDisplayCollection : IEnumerable<ClassificationItem>
    {
        /// <summary>
        /// Notifies that the collection of classification items has been modified in some way. Used 
        /// to refresh TreeView display.
        /// </summary>
        public event EventHandler? CollectionChanged;


        /// <summary>
        /// A null sender is replaced by this collection, so handlers always receive a non-null
        /// sender.
        /// </summary>
        protected virtual void OnCollectionChanged(object? sender, EventArgs e)
        {
            CollectionChanged?.Invoke(sender ?? this, e);
        }


        /// <summary>
        /// Returns the number of classifications in the collection.
        /// </summary>
        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// The underlying list of ClassificationItems stored within this collection.
        /// </summary>
        private readonly List<ClassificationItem> _list = new List<ClassificationItem>();
        

        /// <summary>
        /// Returns the item at the list index.
        /// </summary>
        public ClassificationItem this[int index]
        {
            get
            {
                // Out-of-range positions return null rather than throwing, so callers must check
                // the result.
                if (index < 0 || index >= _list.Count)
                    return null;
                return _list[index];
            }
        }

        /// <summary>
        /// Clears the collection of all ClassificationItems.
        /// </summary>
        public void Clear()
        {
            _list.Clear();
        }

        /// <summary>
        /// Adds a new item of the given classification at the position given by its index. If 
        /// there is already a different entry in the collection with the same index, the new entry 
        /// is inserted before it and all indexes are renumbered. Null entries are ignored.
        /// Notifies listeners that the ClassificationItems have been modified.
        /// </summary>
        public void Add(ClassificationItem classification)
        {
            if (classification == null)
            {
                return;
            }
            // The binary search relies on _list being sorted by Index; every public mutator keeps
            // that order.
            int lo = 0, hi, count = _list.Count, rear = count, 
                target = classification.Index;
            // Binary search the sorted list by index to find where 
            // a new entry should be inserted
            while (lo < rear)
            {
                // Computed as lo plus half the span rather than (lo + rear) / 2, so the sum cannot
                // overflow.
                hi = lo + (rear - lo) / 2;
                if (_list[hi].Index < target)
                {
                    lo = hi + 1;
                }
                else
                { 
                    rear = hi;
                }
            }

            // After the search, lo is the first position whose Index is not below the target,
            // which is the insertion point.
            if (lo < count && _list[lo].Index == target)
            {
                // Adding an item that is already present at its index changes nothing and raises
                // no event.
                if (_list[lo] != classification)
                {
                    if (lo == _list.Count)
                    {
                        _list.Add(classification);
                    }
                    else
                    {
                        _list.Insert(lo, classification);
                    }
                    // The new item sits before the one it collided with, and renumbering shifts
                    // later items by one. Example: adding index 1 to indexes 0,1,2 gives
                    // 0,1(new),2,3.
                    NormalizeIndex();
                    OnCollectionChanged(this, EventArgs.Empty);
                }
            }
            else
            {
                if (lo == _list.Count)
                {
                    _list.Add(classification);
                }
                else
                { 
                    _list.Insert(lo, classification);
                }
                // When no item has the target index, indexes are left as given, so gaps can remain
                // until NormalizeIndex runs.
                OnCollectionChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Removes the given entry from the collection of Classification Items. Returns true if the 
        /// item was in the collection and has been successfully removed.
        /// </summary>
        public bool Remove(ClassificationItem classification)
        {
            // A null argument reports success even though nothing is removed.
            if (classification == null)
            {
                return true;
            }
            int target = classification.Index;
            int lo = 0, hi, count = _list.Count, rear;
            rear = count;

            // Binary search the sorted list by index to find the entry
            while (lo < rear)
            {
                hi = lo + (rear - lo) / 2;
                if (_list[hi].Index < target)
                {
                    lo = hi + 1;
                }
                else
                {
                    rear = hi;
                }
            }

            // The match is by Index only, so a different item carrying the same Index would be
            // removed in its place.
            if (lo < count && _list[lo].Index == target)
            {
                _list.RemoveAt(lo);
                count = _list.Count;
                // We normalize the entire list when we remove an entry to avoid having missing 
                // indexes in the list.
                for (int i = 0; i < count; i++)
                {
                    // Example: removing index 1 from 0,1,2 leaves 0,1 instead of 0,2.
                    _list[i].Index = i;
                }
                OnCollectionChanged(this, EventArgs.Empty);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Swaps the position of the classification and the one immediately before it in the list. 
        /// Returns the item that it swapped positions with.
        /// </summary>
        public ClassificationItem MoveUp(ClassificationItem classification)
        {
            if (classification == null || classification.Index == 0)
            {
                return null;
            }
            
            // Find item immediately before the classification's current position
            ClassificationItem other = FindByIndex(classification.Index - 1);

            if (other == null)
            {
                return null;
            }

            // Make sure the new index values don't conflict.
            other.Index++;
            classification.Index--;
            SortDisplayByIndex();
            OnCollectionChanged(this, EventArgs.Empty);
            return other;
        }

        /// <summary>
        /// Swaps the position of the classification and the one immediately after it in the list. 
        /// Returns the item that it swapped positions with.
        /// </summary>
        public ClassificationItem MoveDown(ClassificationItem classification)
        {
            // The last-position test assumes indexes run from 0 to Count - 1 without gaps.
            if (classification == null || classification.Index == _list.Count - 1)
            {
                return null;
            }

            // Find item immediately after the classification's current position
            ClassificationItem other = FindByIndex(classification.Index + 1);

            if (other == null)
            {
                return null;
            }

            // Make sure the new index values don't conflict.
            other.Index--;
            classification.Index++;
            SortDisplayByIndex();
            OnCollectionChanged(this, EventArgs.Empty);
            return other;
        }

        /// <summary>
        /// Sorts the underlying list by the ClassificationItem's index value.
        /// </summary>
        public void SortDisplayByIndex()
        {
            // No event is raised here; MoveUp and MoveDown raise it after calling this.
            _list.Sort(CompareByIndex);
        }

        private int CompareByIndex(ClassificationItem c1, ClassificationItem c2)
        {
            // Nulls sort after all non-null items, in both comparers.
            if (c1 == null)
            {
                if (c2 == null)
                {
                    return 0;
                }
                return 1;
            }
            if (c2 == null)
            {
                return -1;
            }
            return c1.Index.CompareTo(c2.Index);
        }

        /// <summary>
        /// Sorts the items in the underlying list by their names alphabetically.
        /// </summary>
        public void SortDisplayAlphabeticallyAndReIndex()
        {
            _list.Sort(CompareByName);
            // Renumbering after the name sort is needed because Add, Remove and FindByIndex search
            // by Index and assume it rises with list position.
            NormalizeIndex();
            OnCollectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reassigns the Index property of all ClassificationItems in the underlying list, 
        /// preserving the list's ordering and removing any holes in the index set.
        /// </summary>
        public void NormalizeIndex()
        {
            int count = _list.Count;
            for (int i = 0; i < count; i++)
            {
                _list[i].Index = i;
            }
        }

        /// <summary>
        /// A comparator to sort ClassificationItems alphabetically by their names.
        /// </summary>
        private int CompareByName(ClassificationItem c1, ClassificationItem c2)
        {
            if (c1 == null)
            {
                if (c2 == null)
                {
                    return 0;
                }
                return 1;
            }
            if (c2 == null)
            {
                return -1;
            }

            return EVRALIX.Utility.StringUtil.PartialCompare(c1.Name, c2.Name);
        }

        /// <summary>
        /// Searches the collection for an item matching the given index parameter.
        /// </summary>
        public ClassificationItem? FindByIndex(int index)
        {
            int lo = 0, hi, count = _list.Count, rear = count;
            // Binary search the sorted list by index to find the entry
            while (lo < rear)
            {
                hi = lo + (rear - lo) / 2;
                if (_list[hi].Index < index)
                {
                    lo = hi + 1;
                }
                else
                {
                    rear = hi;
                }
            }

            if (lo < count && _list[lo].Index == index)
            {
                return _list[lo];
            }

            return null;
        }

        /// <summary>
        /// Searches the collection for an item matching the given name parameter.
        /// </summary>
        public ClassificationItem? FindClassificationByName(string Name)
        {
            // Only the first item with an equal name is returned, compared by exact,
            // case-sensitive string equality.
            int count = Count;
            // No binary search; the index isn't related to the name. Just do a linear seach. 
            for (int i = 0; i < count; i++)
            {
                // Assumes every item has a non-null Name.
                if (_list[i].Name.Equals(Name))
                {
                    return _list[i];
                }
            }
            return null;
        }

        public IEnumerator<ClassificationItem> GetEnumerator()
        {
            return ((IEnumerable<ClassificationItem>)_list).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<ClassificationItem>)_list).GetEnumerator();
        }
    }
}
