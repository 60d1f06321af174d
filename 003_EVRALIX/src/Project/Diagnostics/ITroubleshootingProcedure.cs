using EVRALIX.Project.Tests;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// Base for procedures. Disposing detaches every NameChanged subscriber.
    /// </summary>
    public abstract class ITroubleshootingProcedure : System.IDisposable, Project.Scripting.IScriptedObject
    {
        #region Properties
        public abstract int TestID { get; internal set; }


        /// <summary>
        ///  the id of this specific procedure
        /// </summary>
        public virtual int ID { get; internal set; }

        /// <summary>
        /// name of the procedure
        /// </summary>
        public virtual string Name 
        { 
            get => _name;
            set
            {
                // Plain string equality, so NameChanged fires only when the text actually changes.
                if (_name == value) return;
                _name = value;
                OnNameChanged(System.EventArgs.Empty);
            }
        }

        protected string _name = string.Empty;

        /// <summary>
        /// description of the procedure
        /// </summary>
        public virtual string Description { get; set; } = string.Empty;

        /// <summary>
        /// id of the starting step. 0 indicates no start step
        /// </summary>
        public virtual int StartDiagnosticStep_ID { get; protected set; }

        /// <summary>
        /// the steps of the procedure
        /// </summary>
        public virtual DiagnosticStepCollection DiagnosticSteps { get; protected set; }

        /// <summary>
        /// the first step in the procedure.
        /// Matches the StartDiagnosticStep_ID if set, otherwise this could be null
        /// </summary>
        public AbstractStep FirstStep => this.DiagnosticSteps.Find(this.StartDiagnosticStep_ID);

        /// <summary>
        /// Holds the scripts the author wants to apply to this procedure
        /// </summary>
        public virtual Project.Scripting.ScriptedObjectObjectScriptCollection Scripts { get; protected set; }

        /// <summary>
        /// whether this is the primary or secondary procedure
        /// </summary>
        public virtual ProcedureLevel Level { get; set; }

        /// <summary>
        /// The strategy that contains this procedure
        /// </summary>
        public virtual DiagnosticStrategy ParentStrategy { get; set; }
        public virtual Test RepairTestCheck { get; set; }
        public virtual System.DateTime? RepairStartTime { get; set; }
        #endregion
        /// <summary>
        /// whether the procedure is part of the current tree
        /// </summary>
        public bool InTree { get; set; }

        public event System.EventHandler NameChanged;

        protected virtual void OnNameChanged(System.EventArgs e)
        {
            NameChanged?.Invoke(this, e);
        }

        protected ITroubleshootingProcedure()
        {

        }
        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Provide a way for inheriting objects to dispose of natural objects
        /// </summary>
        /// <param name="disposing">true when called from Dispose()</param>
        public virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (NameChanged != null)
                {
                    // The invocation list is a snapshot, so removing handlers while iterating is
                    // allowed.
                    foreach (System.EventHandler de in NameChanged.GetInvocationList().Cast<System.EventHandler>())
                    {
                        NameChanged -= de;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// go up the parent chain to return the diagnostic procedure
        /// </summary>
        /// <returns></returns>
        public DiagnosticProcedure GetDiagnosticProcedure()
        {
            // A DiagnosticProcedure is its own top level.
            DiagnosticProcedure rv = this as DiagnosticProcedure;
            if (rv == null)
            {
                // Any other procedure must be an IndependentProcedure. Otherwise the cast yields
                // null and this throws.
                rv = (this as IndependentProcedure).ParentProcedure;
            }

            return rv;
        }
    }
}
