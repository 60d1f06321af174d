namespace EVRALIX.Project.Tests
{
    public class TestDetails
    {
    }
}
