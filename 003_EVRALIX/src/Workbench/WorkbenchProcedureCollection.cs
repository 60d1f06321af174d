/*
 * Keeps the workbench procedures of one strategy in a list sorted by ascending ID, with at most
 * one entry per ID. Add uses a binary search to find the slot and skips an ID that is already
 * present. Find uses the same search, so lookups work only while the list stays sorted. Each
 * procedure that is added has its UpdateStateChanged routed into this collection's UpdateRequired,
 * which raises this collection's own UpdateStateChanged. InitializeAsRequired and ClearNotFound
 * work together, through each procedure's found mark, to bring the list in line with a strategy's
 * design procedures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.Workbench
{
    public class WorkbenchProcedureCollection : IEnumerable<WorkbenchProcedure>, System.Collections.IEnumerable, IDisposable
    {
        #region Events

        /// <summary>
        /// Raised by Add when notify is true, and by every call to Clear.
        /// </summary>
        public event EventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(EventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }

        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
                UpdateStateChanged(this, e);
        }

        #endregion Events

        #region Properties

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        #endregion Properties

        #region Update Management

        bool updateRequired = false;
        /// <summary>
        /// Every assignment raises UpdateStateChanged, including setting it to false.
        /// </summary>
        public bool UpdateRequired
        {
            get
            {
                return updateRequired;
            }
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes the field directly so no event fires, then resets each procedure in turn.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            foreach (WorkbenchProcedure workbenchProcedure in this._list)
                workbenchProcedure.ResetUpdateRequired();
        }

        private void Member_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        #endregion Update Management

        #region Representation

        /// <summary>
        /// Sorted by procedure ID in ascending order. The binary searches in Add and Find depend on
        /// this order.
        /// </summary>
        private readonly List<WorkbenchProcedure> _list = new List<WorkbenchProcedure>();

        #endregion Representation

        #region Constructor / Destructor

        public WorkbenchProcedureCollection()
        {
        }
        /// <summary>
        /// Detaches all outside handlers before calling Clear, so the events that Clear raises
        /// reach no one. disposedValue makes any later call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Enumerate all the registered event handlers
                    if (CollectionChanged != null)
                        foreach (EventHandler handler in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                            CollectionChanged -= handler;
                    if (UpdateStateChanged != null)
                        foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                            UpdateStateChanged -= handler;
                    Clear();
                }

                disposedValue = true;

            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Constructor / Destructor

        #region Management

        /// <summary>
        /// Add the procedure to the collection and send the appropriate
        /// notification event if required.
        /// </summary>
        /// <param name="procedure"></param>
        /// <param name="notify">TRUE if notifications should be sent</param>
        public void Add(WorkbenchProcedure procedure, bool notify)
        {
            // A null procedure is ignored without an error.
            if (procedure == null)
                return;

            // This is a lower-bound binary search: first ends at the first entry whose ID is not
            // less than the new ID. Example with IDs 2, 5, 9 and a new ID of 6: mid=1 (5<6) gives
            // first=2, then mid=2 (9>=6) gives last=2. The procedure is inserted at index 2,
            // giving 2, 5, 6, 9.
            int ID = procedure.ID;
            int first = 0;
            int last = _list.Count;
            while (first < last)
            {
                // Computing mid this way keeps first+last from overflowing.
                int mid = first + (last - first) / 2;
                if (_list[mid].ID < ID)
                    first = mid + 1;
                else
                    last = mid;
            }
            // An equal ID already in the list is a duplicate. The new object is dropped without
            // being subscribed or announced.
            if ((first < _list.Count) && (_list[first].ID == ID))
                return;
            if (first == _list.Count)
                _list.Add(procedure);
            else
                _list.Insert(first, procedure);
            // Subscribed even when notify is false, so later edits to the procedure still reach
            // this collection.
            procedure.UpdateStateChanged += new EventHandler(Member_UpdateStateChanged);
            // With notify false, the collection stays unflagged and raises no CollectionChanged.
            // The strategy constructor and Import add procedures this way.
            if (notify)
            {
                UpdateRequired = true;
                OnCollectionChanged(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Update the procedures of the strategy to match the design
        /// </summary>
        public static void InitializeAsRequired(WorkbenchDiagnostic diagnostic, WorkbenchStrategy workbenchStrategy, DiagnosticProcedureCollection procedures)
        {
            // Returns without doing anything when there is no diagnostic or it has no design.
            // procedures itself is enumerated without a null check.
            if (diagnostic == null)
                return;

            if (diagnostic.Design == null)
                return;

            foreach (DiagnosticProcedure procedure in procedures)
            {
                // A design procedure with no workbench match is created and added with
                // notification, which flags this collection and its owners. An existing match only
                // gets its design link refreshed, which may fill in a blank name or description.
                WorkbenchProcedure workbenchProcedure = workbenchStrategy.WorkbenchProcedures.Find(procedure);
                if (workbenchProcedure == null)
                {
                    workbenchProcedure = new WorkbenchProcedure(procedure);
                    workbenchStrategy.WorkbenchProcedures.Add(workbenchProcedure, true);

                }
                else
                    workbenchProcedure.DesignProcedure = procedure;
                // WorkbenchStrategyCollection.InitializeAsRequired clears every mark before
                // calling this. Setting the mark here keeps the procedure through the later
                // ClearNotFound.
                workbenchProcedure.found = true;
            }
        }

        /// <summary>
        /// Clear all the procedures
        /// </summary>
        public void Clear()
        {
            // Unsubscribes and disposes each procedure, then empties the list. It always flags an
            // update and raises CollectionChanged, even when the list was already empty.
            WorkbenchProcedure diagProc;
            int ctr = _list.Count;
            for (int i = 0; i < ctr; i++)
            {
                diagProc = _list[i];
                if (diagProc != null)
                {
                    // A new delegate instance still removes the earlier subscription, because
                    // delegates compare equal by target and method.
                    diagProc.UpdateStateChanged -= new EventHandler(Member_UpdateStateChanged);
                    diagProc.Dispose();
                }
            }
            _list.Clear();
            UpdateRequired = true;
            OnCollectionChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Clear all the diagnostic procedures that were not found
        /// </summary>
        public void ClearNotFound()
        {
            // Pre-decrementing walks backwards; with 3 entries it visits indexes 2, 1 and 0. Going
            // backwards means RemoveAt never shifts an entry that has not been visited yet.
            int ctr = _list.Count;
            while ((ctr = ctr - 1) >= 0)
            {
                if (_list[ctr].found == false)
                    _list.RemoveAt(ctr);
            }
        }

        /// <summary>
        /// Find the procedure with the matching ID
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public WorkbenchProcedure Find(Int32 ID)
        {
            // Uses the same lower-bound search as Add. It returns the entry only when the slot
            // found holds exactly this ID; otherwise it returns null, including for an empty list.
            int first = 0;
            int last = _list.Count;
            while (first < last)
            {
                int mid = first + (last - first) / 2;
                if (_list[mid].ID < ID)
                    first = mid + 1;
                else
                    last = mid;
            }

            if (first < _list.Count && _list[first].ID == ID)
                return _list[first];

            return null;
        }

        public WorkbenchProcedure Find(DiagnosticProcedure procedure)
        {
            // A null design procedure gives null rather than an exception.
            if (procedure == null)
                return null;

            return Find(procedure.ID);
        }

        #endregion Management

        #region IEnumerable

        /// <summary>
        /// Hands out the live list's enumerator. Adding, clearing or removing entries during a
        /// foreach makes the next step of the enumerator throw.
        /// </summary>
        public IEnumerator<WorkbenchProcedure> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        #endregion IEnumerable

        #region Experimental

        /// <summary>
        /// Removes null entries, walking backwards so that each removal does not skip the next
        /// index to check.
        /// </summary>
        internal void CheckForValidItems()
        {
            int ctr = _list.Count;
            while ((ctr -= 1) >= 0)
            {
                WorkbenchProcedure diagProc = _list[ctr];
                if (diagProc == null)
                    _list.RemoveAt(ctr);
            }
        }

        #endregion Experimental

        #region IDisposable Support

        /// <summary>
        /// Set by the first Dispose(bool) call so that later calls do nothing.
        /// </summary>
        private bool disposedValue = false;

        #endregion IDisposable Support
    }
}
