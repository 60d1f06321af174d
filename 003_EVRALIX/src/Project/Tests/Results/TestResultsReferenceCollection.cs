namespace EVRALIX.Project.Tests.Results
{
    public class TestResultsReferenceCollection
    {
    }
}
