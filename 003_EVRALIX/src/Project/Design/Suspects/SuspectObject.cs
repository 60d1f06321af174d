/*
 * Wraps one item for the suspect tree and records whether it is a root, its isolated probability,
 * the functions and failure modes to repair, and its child entries. Enumerating it enumerates the
 * wrapped item's own members. ID reads through ItemObject, so it needs a non-null object.
 */
using System.Collections.Generic;

namespace EVRALIX.Project.Design.Suspects
{
    public class SuspectObject : IEnumerable<IItemObject>
    {
        public bool IsRoot { get; private set; }

        public int ID => ItemObject.ID;

        public IItemObject ItemObject { get; private set; }

        public double IsolatedProbability { get; set; }

        public FailureItemCollection RepairFunctions { get; private set; } = new FailureItemCollection();

        public FailureItemCollection RepairFailureModes { get; private set; } = new FailureItemCollection();

        public SuspectObjectCollection ChildItems { get; private set; } = new SuspectObjectCollection();
        
        public SuspectObject(IItemObject iItemObject)
        {
            ItemObject = iItemObject;

            IsRoot = (iItemObject == null || iItemObject.ParentItemObject == null);
        }

        public SuspectObject(Item item)
        {
            ItemObject = item;

            IsRoot = (item == null || item.ParentItemObject == null);
        }

        /// <summary>
        /// Taking an ItemObject marks the entry as non-root regardless of its parent. Overload
        /// resolution picks this constructor or the Item one by the argument's compile-time type.
        /// </summary>
        public SuspectObject(ItemObject itemObject)
        {
            ItemObject = itemObject;

            IsRoot = false;
        }

        #region IEnumerable<IItemObject> Members

        public IEnumerator<IItemObject> GetEnumerator()
        {
            // The cast throws InvalidCastException if the wrapped object does not implement
            // IEnumerable<IItemObject>.
            return ((IEnumerable<IItemObject>)ItemObject).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)ItemObject).GetEnumerator();
        }

        #endregion
    }
}
