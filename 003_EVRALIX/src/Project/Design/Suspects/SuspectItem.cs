/*
 * Builds and merges the suspect trees: each SuspectItem is an ItemList node that carries cost,
 * time and failure probability for an item, plus its suspected upstream and downstream
 * connections. GetRootList and GetItemRootList call each other to climb from a starting object up
 * the parent chain. They wrap each level that is not a repair candidate in a plain ItemList, until
 * they reach an item in the repair collection or the top of the hierarchy, which becomes the
 * SuspectItem root. AddOrInsertItemList then merges such chains into a shared list and reuses
 * nodes for items already present.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Types;
using EVRALIX.Utility;

namespace EVRALIX.Project.Design.Suspects
{
    public class SuspectItem : ItemList
    {
        public double Cost;
        public double Time;
        public double FailProb;
        public SuspectedConnectionCollection DownstreamConnections;
        public SuspectedConnectionCollection UpstreamConnections;

        public SuspectItem(IItemObject iItemObject, double IsolatedProb, SuspectedConnectionCollection downstream, SuspectedConnectionCollection upstream)
        : base(iItemObject)
        {

            DownstreamConnections = downstream;
            UpstreamConnections = upstream;

            // Cost and Time are read only from Item or ItemObject attributes; any other item kind
            // keeps both at 0.
            if ((IItemObject != null) && (IItemObject is Item || IItemObject is ItemObject))
            {
                var attributes = iItemObject?.Attributes ?? new AttributeCollection();

                if (attributes != null)
                {
                    int i = attributes.Count;

                    // Scans from the last attribute to the first, so if a name appears more than
                    // once, the lowest-index attribute is the one kept.
                    while (--i >= 0)
                    {
                        string name = attributes[i].Template?.Name;

                        if (name == "Cost")
                        {
                            Cost = attributes[i].ToDouble();
                        }
                        else if (name == "Time")
                        {
                            Time = attributes[i].ToDouble();
                        }
                    }
                }
                else
                {
                    Cost = Time = 0;
                }
            }
            else
            {
                Cost = Time = 0;
            }

            FailProb = IsolatedProb;
        }

        // static method to get the root list item and all its children
        public static SuspectItem GetRootList(object child, RootFailureCollection repairItems, SuspectedFailures suspectedFailures)
        {
            IItemObject theParent = null;

            // There are three starting cases: an object that knows its parent, an ItemList whose
            // item is asked for its parent, or anything else, which yields null.
            if (child is IParentItemObject parentChild)
            {
                theParent = parentChild.ParentItemObject;
            }
            else if (child is ItemList theChild)
            {
                var upperChild = theChild.IItemObject;

                if (upperChild is Item itemChild)
                {
                    theParent = itemChild.ParentItemObject;
                }
                else if (upperChild is ItemObject itemObjectChild)
                {
                    theParent = itemObjectChild.ParentItem;
                }

                // The item has no parent, so it is the top of the hierarchy and becomes the root
                // SuspectItem even when it is not a repair candidate.
                if (theParent == null)
                {
                    var theTarget = theChild.IItemObject;
                    double prob = 0;

                    if (theTarget != null)
                    {
                        // Searches from the end, so the highest-index entry with a matching
                        // SuspectID supplies the probability; with no match it stays 0.
                        int j = repairItems.Count;

                        while (--j >= 0)
                        {
                            if (repairItems[j].SuspectID == theTarget.ID)
                            {
                                prob = ((RepairItem)repairItems[j]).IsolatedFailProb;
                                break;
                            }
                        }

                        var downstream = suspectedFailures.DownstreamConnections.FindByFaultGroupID(theTarget.ID);
                        var upstream = suspectedFailures.UpstreamConnections.FindByFaultGroupID(theTarget.ID);

                        var item = new SuspectItem(theTarget, prob, downstream, upstream);
                        // The new root takes over the existing children, so the chain already
                        // built below it is kept.
                        item.Children.AddRange(theChild.Children);

                        return item;
                    }
                }
            }
            else
            {
                return null;
            }

            if (theParent == null)
            {
                return null;
            }

            // Example: for items A > B > C with only A a repair candidate, starting from C this
            // calls GetItemRootList(B, C). That call wraps B in an ItemList holding C and climbs
            // again, ending with SuspectItem(A) holding ItemList(B) holding C.
            return GetItemRootList(theParent, child, repairItems, suspectedFailures);
        }

        public static SuspectItem GetItemRootList(IItemObject nextHigher, object Child, RootFailureCollection repairItems, SuspectedFailures suspectedFailures)
        {
            // The first ancestor found in repairItems ends the climb and becomes the root; higher
            // ancestors are not visited.
            if (repairItems.Contains(nextHigher.ID))
            {
                double prob = 0;

                int i = repairItems.Count;

                while (--i >= 0)
                {
                    if (repairItems[i].SuspectID == nextHigher.ID)
                    {
                        // A matching entry that is not a RepairItem ends the search with
                        // probability 0.
                        if (repairItems[i] is not RepairItem ri)
                        {
                            break;
                        }

                        prob = ri.IsolatedFailProb;
                        break;
                    }
                }

                var downstream = suspectedFailures.DownstreamConnections.FindByFaultGroupID(nextHigher.ID);
                var upstream = suspectedFailures.UpstreamConnections.FindByFaultGroupID(nextHigher.ID);

                var item = new SuspectItem(nextHigher, prob, downstream, upstream)
                {
                    IItemObject = nextHigher
                };

                if (Child != null)
                {
                    item.Children.Add(Child);
                }

                return item;
            }

            // The item is not a repair candidate, so it becomes an intermediate ItemList node and
            // GetRootList continues from its parent.
            var next_higher = new ItemList(nextHigher);

            if (Child != null)
            {
                next_higher.Children.Add(Child);
            }

            return GetRootList(next_higher, repairItems, suspectedFailures);
        }

        // function to add a list item to the children of another root list item
        public static void AddOrInsertItemList(List<object> BaseList, ItemList itemList)
        {
            if ((BaseList == null) || (itemList == null))
            {
                return;
            }

            bool find = false;

            // Searches from the end for an entry whose item is the same object reference; after
            // the break, i still holds that entry's index.
            int i = BaseList.Count;

            while (--i >= 0)
            {
                if (BaseList[i] is ItemList li)
                {
                    if (li.IItemObject == itemList.IItemObject)
                    {
                        find = true;
                        break;
                    }
                }
            }

            if (find == false)
            {
                BaseList.Add(itemList);
            }
            else
            {
                // Only Children[0] of itemList is carried into the existing entry. A nested
                // ItemList is merged recursively, while any other object is appended without a
                // duplicate check.
                if (itemList.Children.Count > 0)
                {
                    var litem = itemList.Children[0];

                    if (litem is ItemList li)
                    {
                        AddOrInsertItemList(((ItemList)BaseList[i]).Children, li);
                    }
                    else
                    {
                        ((ItemList)BaseList[i]).Children.Add(litem);
                    }
                }
            } // else
        }
    }
}
