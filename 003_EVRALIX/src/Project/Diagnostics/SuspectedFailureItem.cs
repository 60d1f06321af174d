/*
 * Defines the root failure entries that are kept by suspect ID. RootFailure holds the ID and an
 * isolated flag, RepairItem adds an isolated failure probability, and HierRepairItem and
 * ItemRepairItem also carry an item object through IHRepairItem.
 */
using EVRALIX.Events;
using EVRALIX.Project.Design;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;


namespace EVRALIX.Project.Diagnostics
{
    public class RootFailure
    {
        public int SuspectID { get; set; }
        public bool Isolated { get; set; }

    }

    public class RepairItem : RootFailure
    {
        public RepairItem(int itemID, bool isolated, double isolatedFailProb)
        {
            SuspectID = itemID;
            Isolated = isolated;
            IsolatedFailProb = isolatedFailProb;
        }

        public double IsolatedFailProb { get; set; }
    }

    public class HierRepairItem : RootFailure, IHRepairItem
    {
        #region IHRepairItem Members

        public IItemObject ItemObject { get; set; }

        #endregion IHRepairItem Members
    }

    public class ItemRepairItem : RepairItem, IHRepairItem
    {
        public ItemRepairItem(IItemObject itemObject, bool isolated, double isolatedFailProb)
            : base(itemObject.ID, isolated, isolatedFailProb)
        {
            // The base constructor has already copied itemObject.ID into SuspectID; later changes
            // to ItemObject do not update SuspectID.
            ItemObject = itemObject;
        }

        #region IHRepairItem Members

        public IItemObject ItemObject { get; set; }

        #endregion IHRepairItem Members
    }
}
