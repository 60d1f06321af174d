/*
 * Holds an item with a list of child entries and sorts those children either by failure
 * probability or by name. Children is typed as object, so it can mix entry types such as
 * SuspectItem and FailureItem. Both comparison methods check each pair's runtime type and treat
 * unmatched pairs as equal. The sort methods reorder Children in place, so they give a meaningful
 * order only after the list has been filled.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Utility;

namespace EVRALIX.Project.Design.Suspects
{
    public class ItemList
    {
        /// <summary>
        /// Public and writable, so builders can reassign the item after construction;
        /// GetItemRootList sets it again in an object initializer.
        /// </summary>
        public IItemObject IItemObject;

        public ItemList(IItemObject iItemObject)
        {
            IItemObject = iItemObject;
            Children = new List<object>();
        }

        public List<object> Children { get; private set; }

        public bool HasChildren => Children.Count > 0;

        public void SortByProbability()
        {
            // List.Sort is not stable, so children that compare equal may end up in any relative
            // order.
            Children.Sort(ProbabilityComparison);
        }

        /// <summary>
        /// Null entries sort after all others. Two SuspectItems order by FailProb, highest first:
        /// with 0.3 and 0.1, 0.1.CompareTo(0.3) is -1, so the 0.3 item comes first. Equal
        /// probabilities fall back to the item names, and an item whose IItemObject is missing goes
        /// last. FailureItems use RelativeFailProb in the same way.
        /// </summary>
        int ProbabilityComparison(object c1, object c2)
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

            // Carries the SuspectItem probability result to the final return, and stays 0 when
            // neither type branch matches the pair.
            int fail_compare = 0;

            var si1 = c1 as SuspectItem;

            if (si1 != null)
            {
                var si2 = c2 as SuspectItem;

                if (si2 != null)
                {
                    fail_compare = si2.FailProb.CompareTo(si1.FailProb);

                    if (fail_compare == 0)
                    {
                        if (si1.IItemObject == null)
                        {
                            if (si2.IItemObject == null)
                            {
                                return 0;
                            }

                            return 1;
                        }

                        if (si2.IItemObject == null)
                        {
                            return -1;
                        }

                        return si1.IItemObject.Name.PartialCompare(si2.IItemObject.Name);
                    }
                }
            }

            var fi1 = c1 as FailureItem;

            if (fi1 != null)
            {
                var fi2 = c2 as FailureItem;

                if (fi2 != null)
                {
                    fail_compare = fi2.RelativeFailProb.CompareTo(fi1.RelativeFailProb);

                    if (fail_compare == 0)
                    {
                        return fi1.Name.PartialCompare(fi2.Name);
                    }
                }
            }

            return fail_compare;
        }

        public void SortByName()
        {
            Children.Sort(NameComparison);
        }

        /// <summary>
        /// Uses the same null handling and type dispatch as ProbabilityComparison without the
        /// probability step. SuspectItems compare by their item names, with a missing item last.
        /// FailureItems compare by Name, and mixed pairs compare as 0.
        /// </summary>
        int NameComparison(object c1, object c2)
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

            int name_compare = 0;

            var si1 = c1 as SuspectItem;

            if (si1 != null)
            {
                var si2 = c2 as SuspectItem;

                if (si2 != null)
                {
                    if (si1.IItemObject == null)
                    {
                        if (si2.IItemObject == null)
                        {
                            return 0;
                        }

                        return 1;
                    }

                    if (si2.IItemObject == null)
                    {
                        return -1;
                    }

                    return si1.IItemObject.Name.PartialCompare(si2.IItemObject.Name);
                }
            }

            var fi1 = c1 as FailureItem;

            if (fi1 != null)
            {
                var fi2 = c2 as FailureItem;

                if (fi2 != null)
                {
                    return fi1.Name.PartialCompare(fi2.Name);
                }
            }

            return name_compare;
        }
    }
}
