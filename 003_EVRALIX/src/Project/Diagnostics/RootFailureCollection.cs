using System;
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// List of root failures for the test.
    /// </summary>
    public class RootFailureCollection : IEnumerable<RootFailure>
    {
        private readonly List<RootFailure> failures = new List<RootFailure>();

        public RootFailureCollection()
        {
        }

        /// <summary>
        /// Gets or Sets the item in the list at the specified index.
        /// </summary>
        public RootFailure this[int index]
        {
            get { return failures[index]; }
            // Setting by index bypasses ordering, so a different SuspectID here can break the
            // binary searches.
            set { failures[index] = value; }
        }

        /// <summary>
        /// Adds the rootfailure to the list based on the failureID.
        /// </summary>
        public void Add(int suspectID, bool isolated)
        {
            int count = failures.Count;
            if (count == 0)
            {
                failures.Add(new RootFailure { SuspectID = suspectID, Isolated = isolated });
                return;
            }

            // Binary search the list.
            int lowerBound = 0;
            int upperBound = count;
            while (lowerBound < upperBound)
            {
                // Get the index of the middle of the range
                int middle = lowerBound + ((upperBound - lowerBound) / 2);

                if (failures[middle].SuspectID < suspectID)
                {
                    lowerBound = middle + 1;
                }
                else
                {
                    upperBound = middle;
                }
            }

            // Check if the failure was there
            if ((lowerBound < count) && (failures[lowerBound].SuspectID == suspectID))
            {
                if (isolated)
                {
                    failures[lowerBound].Isolated = isolated;
                }
                return;
            }

            failures.Insert(lowerBound, new RootFailure { SuspectID = suspectID, Isolated = isolated });
        }

        /// <summary>
        /// Duplicates add their probabilities together, so 0.2 then 0.3 for one item gives 0.5. If
        /// the existing entry is a plain RootFailure, the new values are dropped.
        /// </summary>
        public void Add(int itemID, bool isolated, double IsolatedFailProb)
        {
            int count = failures.Count;
            if (count == 0)
            {
                failures.Add(new RepairItem(itemID, isolated, IsolatedFailProb));
                return;
            }

            // Binary search the list.
            int lowerBound = 0;
            int upperBound = count;
            while (lowerBound < upperBound)
            {
                // Get the index of the middle of the range
                int middle = lowerBound + ((upperBound - lowerBound) / 2);

                if (failures[middle].SuspectID < itemID)
                {
                    lowerBound = middle + 1;
                }
                else
                {
                    upperBound = middle;
                }
            }

            // Check if the failure was there
            if ((lowerBound < count) && (failures[lowerBound].SuspectID == itemID))
            {
                var item = failures[lowerBound] as RepairItem;
                if (item != null)
                {
                    item.IsolatedFailProb += IsolatedFailProb;

                    if (isolated)
                    {
                        item.Isolated = isolated;
                    }
                }
                return;
            }

            failures.Insert(lowerBound, new RepairItem(itemID, isolated, IsolatedFailProb));
        }

        /// <summary>
        /// A duplicate ID replaces the stored entry outright, which drops any accumulated
        /// probability.
        /// </summary>
        public void Add(ItemRepairItem rootFailure)
        {
            int count = failures.Count;
            if (count == 0)
            {
                failures.Add(rootFailure);
                return;
            }

            int itemID = rootFailure.SuspectID;

            // Binary search the list.
            int lowerBound = 0;
            int upperBound = count;
            while (lowerBound < upperBound)
            {
                // Get the index of the middle of the range
                int middle = lowerBound + ((upperBound - lowerBound) / 2);

                if (failures[middle].SuspectID < itemID)
                {
                    lowerBound = middle + 1;
                }
                else
                {
                    upperBound = middle;
                }
            }

            // Check if the failure was there
            if ((lowerBound < count) && (failures[lowerBound].SuspectID == itemID))
            {
                failures[lowerBound] = rootFailure;
                return;
            }

            failures.Insert(lowerBound, rootFailure);
        }

        /// <summary>
        /// A duplicate ID is ignored, so the first entry stays.
        /// </summary>
        public void Add(HierRepairItem rootFailure)
        {
            int count = failures.Count;
            if (count == 0)
            {
                failures.Add(rootFailure);
                return;
            }

            int itemID = rootFailure.SuspectID;

            // Binary search the list.
            int lowerBound = 0;
            int upperBound = count;
            while (lowerBound < upperBound)
            {
                // Get the index of the middle of the range
                int middle = lowerBound + ((upperBound - lowerBound) / 2);

                if (failures[middle].SuspectID < itemID)
                {
                    lowerBound = middle + 1;
                }
                else
                {
                    upperBound = middle;
                }
            }

            // Check if the failure was there
            if ((lowerBound >= count) || (failures[lowerBound].SuspectID != itemID))
            {
                failures.Insert(lowerBound, rootFailure);
            }
        }

        /// <summary>
        /// Clears the list of suspectID's
        /// </summary>
        public void Clear()
        {
            failures.Clear();
        }

        /// <summary>
        /// Check if the failure is in the list of failures
        /// Binary search for the failure.
        /// </summary>
        public bool Contains(int suspectID)
        {
            int count = failures.Count;

            // Binary search the list.
            int lowerBound = 0;
            int upperBound = count;
            while (lowerBound < upperBound)
            {
                // Get the index of the middle of the range
                int middle = lowerBound + ((upperBound - lowerBound) / 2);

                if (failures[middle].SuspectID < suspectID)
                {
                    lowerBound = middle + 1;
                }
                else
                {
                    upperBound = middle;
                }
            }

            // Check if the failure was there
            if ((lowerBound < count) && (failures[lowerBound].SuspectID == suspectID))
            {
                return true;
            }

            return false;
        }

        public RootFailure Find(int suspectID)
        {
            int count = failures.Count;

            // Binary search the list.
            int lowerBound = 0;
            int upperBound = count;
            while (lowerBound < upperBound)
            {
                // Get the index of the middle of the range
                int middle = lowerBound + ((upperBound - lowerBound) / 2);

                if (failures[middle].SuspectID < suspectID)
                {
                    lowerBound = middle + 1;
                }
                else
                {
                    upperBound = middle;
                }
            }

            // Check if the failure was there
            if ((lowerBound < count) && (failures[lowerBound].SuspectID == suspectID))
            {
                return failures[lowerBound];
            }

            return null;
        }

        /// <summary>
        /// Remove an item from the list.
        /// Binary search for the item.
        /// </summary>
        public void Remove(int suspectID)
        {
            int count = failures.Count;

            // Binary search the list.
            int lowerBound = 0;
            int upperBound = count;
            while (lowerBound < upperBound)
            {
                // Get the index of the middle of the range
                int middle = lowerBound + ((upperBound - lowerBound) / 2);

                if (failures[middle].SuspectID < suspectID)
                {
                    lowerBound = middle + 1;
                }
                else
                {
                    upperBound = middle;
                }
            }

            // Check if the failure was there
            if ((lowerBound < count) && (failures[lowerBound].SuspectID == suspectID))
            {
                failures.RemoveAt(lowerBound);
                return;
            }
        }

        #region IEnumerable members

        IEnumerator<RootFailure> IEnumerable<RootFailure>.GetEnumerator()
        {
            return failures.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return failures.GetEnumerator();
        }

        public IEnumerator<RootFailure> GetEnumerator()
        {
            return failures.GetEnumerator();
        }

        public void ForEach(Action<RootFailure> action)
        {
            failures.ForEach(action);
        }

        public int Count
        {
            get { return failures.Count; }
        }

        #endregion IEnumerable members
    }
}
