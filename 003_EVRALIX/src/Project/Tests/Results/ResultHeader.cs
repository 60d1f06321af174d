namespace EVRALIX.Project.Tests.Results
{
    public class ResultHeader
    {
    }
}
