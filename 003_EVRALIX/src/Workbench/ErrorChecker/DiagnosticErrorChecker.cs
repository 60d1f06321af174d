namespace EVRALIX.Workbench.ErrorChecker
{
    /// <summary>
    /// The errors found in one diagnostic.
    /// </summary>
    public class DiagnosticErrorChecker
    {
    }
}
