/*
 * Creates one instance of each panel defaults type, keeps them in a fixed order for enumeration,
 * and combines their changed flags into one flag for the whole collection. Each child's
 * UpdateStateChanged is routed to Object_UpdateStateChanged, which sets the collection's
 * UpdateRequired and raises the collection's own UpdateStateChanged. A listener on the collection
 * therefore hears about a change to any panel. ResetUpdateRequired clears the collection and every
 * child without raising events, and Dispose unhooks and then disposes each child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EVRALIX.Project.Views;
using EVRALIX.Workbench;

namespace EVRALIX.Workbench.PanelDefaults
{
    public class PanelDefaultsCollection: IEnumerable<AbstractPanelDefaults>, IDisposable
    {
        /// <summary>
        /// Holds the same instances as the typed properties; the order set in the constructor is
        /// the enumeration order.
        /// </summary>
        private List<AbstractPanelDefaults> _list;
        private bool _updateRequired;

        public event EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public ActionLogDefaults ActionLogDefaults { get; private set; }
        public DiagnosticFlowDiagramDefaults DiagnosticFlowDiagramDefaults { get; private set; }
        public GuidedTroubleshootingDefaults GuidedTroubleshootingDefaults { get; private set; }
        public IsolationSequenceDefaults IsolationSequenceDefaults { get; private set; }
        public ObjectPropertiesDefaults ObjectPropertiesDefaults { get; private set; }
        public ReferenceDocumentsDefaults ReferenceDocumentsDefaults { get; private set; }

        public ResolutionHistoryDefaults ResolutionHistoryDefaults { get; private set; }

        public SuspectedConnectionsDefaults SuspectedConnectionDefaults { get; private set; }
        public SuspectListDefaults SuspectListDefaults { get; private set; }

        public TestResultsDefaults TestResultsDefaults { get; private set; }

        public TicketsDefaults TicketDefaults { get; private set; }

        public bool UpdateRequired
        {
            get => _updateRequired;
            set
            {
                // Raises the event on every assignment, so each child change notifies listeners
                // again even when the flag is already true.
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        public void ResetUpdateRequired()
        {
            _updateRequired = false;

            // Each child's flag is cleared as well; neither this step nor the one above raises an
            // event.
            foreach (var x in _list) { x.ResetUpdateRequired(); }
        }

        public PanelDefaultsCollection()
        {
            _list = new List<AbstractPanelDefaults>();
            _updateRequired = false;

            this.ActionLogDefaults = new ActionLogDefaults();
            this.DiagnosticFlowDiagramDefaults = new DiagnosticFlowDiagramDefaults();
            this.GuidedTroubleshootingDefaults = new GuidedTroubleshootingDefaults();
            this.IsolationSequenceDefaults = new IsolationSequenceDefaults();
            this.ObjectPropertiesDefaults = new ObjectPropertiesDefaults();
            this.ReferenceDocumentsDefaults = new ReferenceDocumentsDefaults();
            this.ResolutionHistoryDefaults = new ResolutionHistoryDefaults();
            this.SuspectedConnectionDefaults = new SuspectedConnectionsDefaults();
            this.SuspectListDefaults = new SuspectListDefaults();
            this.TestResultsDefaults = new TestResultsDefaults();
            this.TicketDefaults = new TicketsDefaults();

            // The add order fixes the enumeration order, starting with ActionLogDefaults and
            // ending with TicketDefaults.
            _list.Add(ActionLogDefaults);
            _list.Add(DiagnosticFlowDiagramDefaults);
            _list.Add(GuidedTroubleshootingDefaults);
            _list.Add(IsolationSequenceDefaults);
            _list.Add(ObjectPropertiesDefaults);
            _list.Add(ReferenceDocumentsDefaults);
            _list.Add(ResolutionHistoryDefaults);
            _list.Add(SuspectedConnectionDefaults);
            _list.Add(SuspectListDefaults);
            _list.Add(TestResultsDefaults);
            _list.Add(TicketDefaults);
            
            // Subscribing only after every child is built means a flag set inside a child's
            // constructor never reaches the collection.
            foreach(var x in _list)
            {
                x.UpdateStateChanged += new EventHandler(Object_UpdateStateChanged);
            }
        }

        /// <summary>
        /// Example: assigning a new value to ObjectPropertiesDefaults.DockLocation sets that
        /// child's flag and raises its event, which arrives here; the collection's flag is then set
        /// and the collection's event fires.
        /// </summary>
        private void Object_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }


        public IEnumerator<AbstractPanelDefaults> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #region IDisposable Support
        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (var x in _list)
                    {
                        // Clears the collection's own subscribers; after the first child the list
                        // is already empty, so later passes skip it.
                        if (UpdateStateChanged != null) { foreach (var e in UpdateStateChanged.GetInvocationList()) { UpdateStateChanged -= (EventHandler)e; } }
                        // A new delegate with the same target and method equals the one added in
                        // the constructor, so this removes that subscription.
                        x.UpdateStateChanged -= new EventHandler(Object_UpdateStateChanged);
                        // Each child is unhooked from the collection before it is disposed.
                        x.Dispose();
                    }
                }


                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

     
}
