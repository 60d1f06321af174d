namespace EVRALIX.Workbench.ErrorChecker
{
    /// <summary>
    /// The errors found in one diagnostic.
    /// </summary>
    public class DiagnosticErrorChecker
    {
        public DiagnosticErrorChecker(WorkbenchDiagnostic diagnostic)
        {
            Diagnostic = diagnostic;
        }

        public WorkbenchDiagnostic Diagnostic { get; }

        public List<ProjectError> Errors { get; } = new List<ProjectError>();
    }
}
