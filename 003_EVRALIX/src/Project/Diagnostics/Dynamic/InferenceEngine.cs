/*
 * Holds diagnostic inference state as four sorted integer lists (proven and suspected functions,
 * and proven and suspected failure modes) plus two option flags that start false. The lists start
 * empty, and only this class can replace them.
 */
using EVRALIX.Collections;
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics.Dynamic.Enums;
using EVRALIX.Project.IDs;


namespace EVRALIX.Project.Diagnostics.Dynamic
{
	public class InferenceEngine  
    {
    #region Public Properties
        public bool IsTrackingSuspects { get; set; }
        /// <summary>
        /// Derived rather than stored: true once FunctionsProven holds at least one ID.
        /// </summary>
        public bool IsTrackingProvenFunctions { get { return FunctionsProven.Count > 0; } }
        public bool IncludeTestsForNonSuspFuncs { get; set; }
        public SortedIntList FunctionsProven { get; private set; }
        public SortedIntList FunctionsSuspected { get; private set; }
        public SortedIntList FailureModesProven { get; private set; }
        public SortedIntList FailureModesSuspected { get; private set; }
    #endregion Public Properties

    #region Constructor  
        public InferenceEngine()
        {
            IsTrackingSuspects = false;
            IncludeTestsForNonSuspFuncs = false;
            FunctionsProven = new SortedIntList();
            FunctionsSuspected = new SortedIntList();
            FailureModesProven = new SortedIntList();
            FailureModesSuspected = new SortedIntList();
        }
    #endregion Public Methods   
    #region Internal Methods        
        public void ExcludeUnusedFunctions(ProjectData design)
        {
        }
    }
    #endregion Internal Methods
}
