using EVRALIX.Collections;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// Suspected port connections on one side (upstream or downstream) of a suspect.
    /// </summary>
    public class SuspectedConnectionCollection : SerializedList<SuspectedConnection>
    {
        /// <summary>
        /// Orders the connections by the item they belong to.
        /// </summary>
        public void SortByItem()
        {
            Sort((a, b) => a.FG_Item_ID.CompareTo(b.FG_Item_ID));
        }

        /// <summary>
        /// The connections that belong to the given item.
        /// </summary>
        public SuspectedConnectionCollection FindByFaultGroupID(int itemID)
        {
            var found = new SuspectedConnectionCollection();
            found.AddRange(FindAll(c => c.FG_Item_ID == itemID));
            return found;
        }
    }
}
