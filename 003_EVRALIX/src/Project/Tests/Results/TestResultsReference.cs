namespace EVRALIX.Project.Tests.Results
{
    public abstract class TestResultsReference
    {
    }
}
