/*
 * Gathers the combination subsets and selection sets of a WorkbenchDiagnostic into one list,
 * sorted by name through StringUtil.PartialCompare. The diagnostic constructor fills the list
 * without raising events, while UpdateAllSubsets clears it, refills it from a newer diagnostic and
 * then raises CollectionChanged once. Enumeration follows name order, and Find looks a subset up
 * by ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using EVRALIX.Workbench;
using EVRALIX.Utility;

namespace EVRALIX.Project.Subsets
{
    public class SubsetCollection : IEnumerable<AbstractSubset>, IDisposable
    {
        public event EventHandler CollectionChanged;
        void OnCollectionChanged(EventArgs e)
        {
            if (CollectionChanged != null) CollectionChanged(this, e);
        }

        /// <summary>
        /// Both subset kinds share this one list and are re-sorted by name after each addition.
        /// </summary>
        private readonly List<AbstractSubset> _list = new List<AbstractSubset>();

        public SubsetCollection()
        {
        }


		/// <summary>
		/// All subsets to be added to the collection
		/// </summary>
		/// <param name="diagnostic"></param>
		public SubsetCollection(WorkbenchDiagnostic diagnostic)
		{
			this.AddDiagnostic(diagnostic);
		}

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this); // Prevent the object from being placed into the
            // finalization queue.
        }


        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (CollectionChanged != null)
                    foreach (EventHandler d in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                        CollectionChanged -= d;
            }
        }


        #region add and remove list methods

        /// <summary>
        /// Appends and then re-sorts the whole list, so name order holds after every addition.
        /// </summary>
        void AddCombinationSubsets(CombinationSubsetCollection combinationSubset)
        {
            this._list.AddRange(combinationSubset);
            this._list.Sort(CompareByName);
        }

        void AddSelectionSets(SelectionSetCollection selectionSets)
        {
            this._list.AddRange(selectionSets);
            this._list.Sort(CompareByName);
        }



		/// <summary>
		/// Adds all subset for a diagnostic to the collection
		/// </summary>
		/// <param name="diagnostic">The diagnostic to add all the subset from</param>
        void AddDiagnostic(WorkbenchDiagnostic diagnostic)
        {
            // Both kinds are appended before a single sort, so the list is sorted once per
            // diagnostic.
            this._list.AddRange(diagnostic.CombinationSubsets);
            this._list.AddRange(diagnostic.SelectionSets);
            this._list.Sort(CompareByName);
        }

		/// <summary>
		/// List.Sort is not stable, so subsets that compare as equal may come out in any relative
		/// order.
		/// </summary>
		private int CompareByName(AbstractSubset s1, AbstractSubset s2)
		{
			return StringUtil.PartialCompare(s1.Name, s2.Name);
		}

        #endregion add and remove list methods


        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
			return _list.GetEnumerator();
        }

        #endregion IEnumerable Members

        #region IEnumerable<AbstractSubset> Members

        public IEnumerator<AbstractSubset> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// A linear scan, since the list is ordered by name rather than by ID; it returns the first
        /// match, or null if none.
        /// </summary>
        public AbstractSubset Find(int ID)
        {
            foreach (AbstractSubset subset in this._list)
                if (subset.ID == ID) return subset;

            return null;
        }

		/// <summary>
		/// Clear and replace all subset from an up to date <see cref="WorkbenchDiagnostic"/>
		/// </summary>
		/// <param name="diagnostic"></param>
		public void UpdateAllSubsets(WorkbenchDiagnostic diagnostic)
        {
            // Clearing first keeps subsets from the earlier diagnostic out of the rebuilt list;
            // listeners hear a single event after the rebuild is complete.
            this._list.Clear();

            this.AddDiagnostic(diagnostic);

            OnCollectionChanged(EventArgs.Empty);
        }

    }
}
