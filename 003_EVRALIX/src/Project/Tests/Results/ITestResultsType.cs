/*
 * Exposes a results type and builds design results from a reference.
 */
namespace EVRALIX.Project.Tests.Results
{
    public interface ITestResultsType
    {
        TestResultsType ResultsType { get; }

        TestResults ToDesignResults(ProjectData design, TestResultsReference reference);
    }

}
