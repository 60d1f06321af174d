/*
 * Keeps SuspectObjects in a list sorted by ascending item ID and uses binary search for lookup and
 * insertion. Adding an item also adds each missing ancestor to the same flat list and links every
 * entry into its parent's ChildItems. The collection therefore holds all levels, while the
 * ChildItems collections hold the tree. AddFunction and AddFailureMode go through Add to attach
 * repair functions and failure modes to their owning item.
 */
using System.Collections.Generic;

namespace EVRALIX.Project.Design.Suspects
{
    public class SuspectObjectCollection : IEnumerable<SuspectObject>
    {
        public object Node { get; set; }

        private readonly List<SuspectObject> _list = new List<SuspectObject>();

        public SuspectObjectCollection()
        {
        }

        public SuspectObject this[int index] => _list[index];

        public void Clear()
        {
            _list.Clear();
        }

        /// <summary>
        /// Lower-bound search: lo ends at the first index whose ID is not below the target. For IDs
        /// 3, 7, 9 and target 7, mid 1 sets hi to 1 and mid 0 sets lo to 1, so _list[1].ID equals
        /// 7. The result is correct only while the list stays sorted by ID.
        /// </summary>
        public bool Contains(int ID)
        {
            int lo = 0;
            int hi = _list.Count;
            int count = hi;

            while (lo < hi)
            {
                int mid = lo + ((hi - lo) / 2);

                if (_list[mid].ID < ID)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }

            if ((lo < count) && (_list[lo].ID == ID))
            {
                return true;
            }

            return false;
        }

        public bool Contains(SuspectObject suspectObject)
        {
            return Contains(suspectObject.ID);
        }

        /// <summary>
        /// Uses the same search as Contains(int) and returns the first entry with the ID, or null.
        /// </summary>
        public SuspectObject Find(int ID)
        {
            int lo = 0;
            int hi = _list.Count;
            int count = hi;

            while (lo < hi)
            {
                int mid = lo + ((hi - lo) / 2);

                if (_list[mid].ID < ID)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }

            if ((lo < count) && (_list[lo].ID == ID))
            {
                return _list[lo];
            }

            return null;
        }

        /// <summary>
        /// Finds or creates the entry for item, and on creation also adds all its ancestors, then
        /// links child under the entry, new or not.
        /// </summary>
        public SuspectObject Add(IItemObject item, SuspectObject child)
        {
            int itemID = item.ID;
            int lo = 0;
            int mid;
            int hi = _list.Count;
            int count = hi;

            while (lo < hi)
            {
                mid = lo + ((hi - lo) / 2);

                if (_list[mid].ID < itemID)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }

            SuspectObject theParent;

            // An existing entry must be the same object reference; a different object with an
            // equal ID gets a new entry inserted ahead of the one already there.
            if ((lo < count) && (_list[lo].ItemObject == item))
            {
                theParent = _list[lo];
            }
            else
            {
                theParent = new SuspectObject(item);

                if (lo >= count)
                {
                    _list.Add(theParent);
                }
                else
                {
                    _list.Insert(lo, theParent);
                }

                // Recursion stops at an item with no parent, or at the first ancestor already
                // present, since an existing entry does not climb further.
                if (item.ParentItemObject != null)
                {
                    // Climbs to the parent with this entry as its child.
                    Add(item.ParentItemObject, theParent);
                }
            }

            // The child is linked whether the entry is new or already existed.
            if (child != null)
            {
                theParent.ChildItems.AddChild(child);
            }

            return theParent;
        }

        public void AddFunction(Function function)
        {
            // A function without an owning item is ignored; otherwise its owner and any missing
            // ancestors are added first.
            var parent = function.ParentItemObject;

            if (parent == null)
            {
                return;
            }

            Add(parent, null).RepairFunctions.Add(function);
        }

        public void AddFailureMode(FailureMode failureMode)
        {
            // Same rule as AddFunction: ownerless failure modes are dropped.
            var parent = failureMode.ParentItemObject;

            if (parent == null)
            {
                return;
            }

            Add(parent, null).RepairFailureModes.Add(failureMode);
        }

        public void AddChild(SuspectObject child)
        {
            int childID = child.ID;
            int lo = 0;
            int mid;
            int hi = _list.Count;
            int count = hi;

            while (lo < hi)
            {
                mid = lo + ((hi - lo) / 2);

                if (_list[mid].ID < childID)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }

            // Skips the insert only when the entry at the search position is the same object.
            // Adding a child twice has no effect, but a different object with the same ID is still
            // inserted.
            if ((lo >= count) || (_list[lo] != child))
            {
                if (lo >= count)
                {
                    _list.Add(child);
                }
                else
                {
                    _list.Insert(lo, child);
                }
            }
        }

        #region IEnumerable<SuspectObject> Members

        public int Count => _list.Count;

        public IEnumerator<SuspectObject> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion
    }
}
