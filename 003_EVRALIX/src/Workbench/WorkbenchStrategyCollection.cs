/*
 * Holds a workbench's diagnostic strategies in a list sorted by ascending ID, with one entry per
 * ID. Add and Find use the same binary search as the procedure collection. Each added strategy's
 * UpdateStateChanged sets this collection's UpdateRequired, so a change in any procedure or
 * defaults below reaches this level. InitializeAsRequired synchronises the workbench with a design
 * in three passes. The first clears every found mark. The second matches or creates a strategy for
 * each design strategy. The third removes strategies that are still unmarked and prunes unmarked
 * procedures from the rest. CreateStrategiesForDesign instead rebuilds everything from scratch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Xml;
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.Workbench
{
    public class WorkbenchStrategyCollection : IEnumerable<WorkbenchStrategy>, System.Collections.IEnumerable, IDisposable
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

        #region Update Management

        bool updateRequired = false;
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
        /// Writes the field directly so no event fires, then resets each strategy, which in turn
        /// resets its procedures.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            foreach (WorkbenchStrategy workbenchStrategy in this._list)
                workbenchStrategy.ResetUpdateRequired();
        }

        /// <summary>
        /// Forwards a change in any contained strategy by flagging this collection, which raises
        /// its own UpdateStateChanged.
        /// </summary>
        private void Object_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        #endregion Update Management

        #region Properties


        /// <summary>
        /// The main strategies for the diagnostics
        /// </summary>
        public WorkbenchStrategy MainStrategy
        {
            // Because the list is sorted, this is the strategy with the lowest ID. It is null when
            // the collection is empty.
            get
            {
                if (_list.Count > 0)
                    return _list[0];
                return null;
            }
        }

        public bool HasStrategies
        {
            get
            {
                return _list.Count > 0;
            }
        }

        #endregion Properties


        #region Representation

        /// <summary>
        /// Sorted by strategy ID in ascending order, with no duplicates. Add and Find depend on
        /// this order.
        /// </summary>
        private readonly List<WorkbenchStrategy> _list = new List<WorkbenchStrategy>();

        #endregion Representation

        #region Constructor / Destructor

        public WorkbenchStrategyCollection()
        {
        }

        /// <summary>
        /// Detaches outside handlers before calling Clear, so the events that Clear raises reach no
        /// one. Clear disposes each strategy, and that disposes its procedures and defaults.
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

        /// <summary>
        /// Add the strategy to the collection and send the appropriate
        /// notification event if required.
        /// </summary>
        /// <param name="strategy"></param>
        /// <param name="notify">TRUE if notifications should be sent</param>
        public void Add(WorkbenchStrategy strategy, bool notify)
        {
            // A null strategy is ignored without an error.
            if (strategy == null)
                return;

            // Lower-bound binary search. Example with IDs 1 and 4 and a new ID of 4: mid=1 (4<4 is
            // false) gives last=1, then mid=0 (1<4) gives first=1. _list[1].ID equals 4, so the
            // new strategy is dropped as a duplicate.
            int ID = strategy.ID;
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

            if ((first < _list.Count) && (_list[first].ID == ID))
                return;
            if (first == _list.Count)
                _list.Add(strategy);
            else
                _list.Insert(first, strategy);
            // Subscribed even when notify is false, so later edits still propagate.
            strategy.UpdateStateChanged += new EventHandler(Object_UpdateStateChanged);
            if (notify)
            {
                UpdateRequired = true;
                OnCollectionChanged(System.EventArgs.Empty);
            }
        }

        #region Management

        /// <summary>
        /// Update the workbench items as required to include the diagnostics from the design
        /// </summary>
        public void InitializeAsRequired(WorkbenchDiagnostic diagnostic, EVRALIX.Project.ProjectData design)
        {
            // Returns without changes when either argument is null.
            if (diagnostic == null)
                return;

            if (design == null)
                return;
            // Initialize all the found values to False
            foreach (WorkbenchStrategy diagStrat in diagnostic.WorkbenchStrategies)
            {
                // Clears the marks on every strategy and procedure, so only items the design still
                // has get marked in the next pass.
                diagStrat.found = false;
                foreach (WorkbenchProcedure diagProc in diagStrat.WorkbenchProcedures)
                    diagProc.found = false;
            }

            // Walk the diagnostic strategies in the design
            foreach (DiagnosticStrategy designStrategy in design.DiagnosticStrategies)
            {
                // If the diagnostic strategy from the design isnt in the project, create one
                WorkbenchStrategy workbenchStrategy = diagnostic.WorkbenchStrategies.Find(designStrategy);
                // A strategy new to the design is built from it, with one procedure per design
                // procedure, and added with notification, which flags this collection.
                if (workbenchStrategy == null)
                {
                    workbenchStrategy = new WorkbenchStrategy(designStrategy);
                    diagnostic.WorkbenchStrategies.Add(workbenchStrategy, true);
                }
                else
                {
                    // An existing strategy gets its design link refreshed, and its procedures are
                    // matched against the design's procedures, which marks each one that is found.
                    workbenchStrategy.DesignStrategy = designStrategy;

                    // Check the procedures for the strategy
                    WorkbenchProcedureCollection.InitializeAsRequired(diagnostic, workbenchStrategy, designStrategy.DiagnosticProcedures);
                }
                // The mark keeps this strategy through the removal pass below.
                workbenchStrategy.found = true;
            }

            // Walk the diagnostic strategies in the project. Something might have been deleted
            int stratCount = _list.Count;
            // Walks backwards so that RemoveAt never shifts an unvisited index. Each strategy that
            // stays then drops its unmarked procedures.
            while ((stratCount = stratCount - 1) >= 0)
            {
                WorkbenchStrategy workbenchStrategy = _list[stratCount];
                if (workbenchStrategy.found == false)
                    _list.RemoveAt(stratCount);
                else
                    workbenchStrategy.WorkbenchProcedures.ClearNotFound();
            }

        }

        /// <summary>
        /// Clear the strategies
        /// </summary>
        public void Clear()
        {
            // Unsubscribes and disposes each strategy, then empties the list. It always flags an
            // update and raises CollectionChanged, even when the list was already empty.
            WorkbenchStrategy workbenchStrategy;
            int ctr = _list.Count;
            for (int i = 0; i < ctr; i++)
            {
                workbenchStrategy = _list[i];
                if (workbenchStrategy != null)
                {
                    workbenchStrategy.UpdateStateChanged -= new EventHandler(Object_UpdateStateChanged);
                    workbenchStrategy.Dispose();
                }
            }
            _list.Clear();
            UpdateRequired = true;
            OnCollectionChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Find the strategy with the matching ID
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public WorkbenchStrategy Find(Int32 ID)
        {
            // Uses the same lower-bound search as Add. It returns the entry only when its ID
            // matches exactly, otherwise null.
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

        public WorkbenchStrategy Find(EVRALIX.Project.Diagnostics.DiagnosticStrategy strategy)
        {
            // A null design strategy gives null rather than an exception.
            if (strategy == null)
                return null;

            return Find(strategy.ID);
        }

        #endregion Management

        #region IEnumerable

        /// <summary>
        /// Hands out the live list's enumerator. Changing the list during a foreach makes the next
        /// step of the enumerator throw.
        /// </summary>
        public IEnumerator<WorkbenchStrategy> GetEnumerator()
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
        /// Discards all current strategies through Clear, which flags an update and raises
        /// CollectionChanged whatever notify is. It then builds one workbench strategy per design
        /// strategy. design must not be null.
        /// </summary>
        internal void CreateStrategiesForDesign(EVRALIX.Project.ProjectData design, bool notify)
        {
            Clear();

            int FlowCtr = design.DiagnosticStrategies.Count;

            for (int i = 0; i < FlowCtr; i++)
            {
                EVRALIX.Project.Diagnostics.DiagnosticStrategy flow = design.DiagnosticStrategies[i];
                WorkbenchStrategy strategy = new WorkbenchStrategy(flow);

                int ModuleCount = flow.DiagnosticProcedures.Count;
                for (int j = 0; j < ModuleCount; j++)
                {
                    WorkbenchProcedure module = new WorkbenchProcedure(flow.DiagnosticProcedures[j]);
                    strategy.WorkbenchProcedures.Add(module, notify);
                }

                Add(strategy, notify);
            }
        }

        /// <summary>
        /// Removes null strategies, walking backwards, and asks each remaining strategy to drop
        /// null procedures.
        /// </summary>
        internal void CheckForValidItems()
        {
            int StrategyCtr = _list.Count;
            while ((StrategyCtr -= 1) >= 0)
            {
                WorkbenchStrategy strategy = _list[StrategyCtr];
                if (strategy == null)
                    _list.RemoveAt(StrategyCtr);
                else
                    strategy.WorkbenchProcedures.CheckForValidItems();
            }
        }

        /// <summary>
        /// Linear scan over every strategy in ascending ID order. If two strategies hold a
        /// procedure with the same ID, the one in the lower-ID strategy is returned. The result is
        /// null when nothing matches.
        /// </summary>
        public WorkbenchProcedure FindProcedureForID(int ID)
        {
            foreach (WorkbenchStrategy strategy in _list)
            {
                foreach (WorkbenchProcedure procedure in strategy.WorkbenchProcedures)
                {
                    if (procedure.ID == ID)
                        return procedure;
                }
            }
            return null;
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
