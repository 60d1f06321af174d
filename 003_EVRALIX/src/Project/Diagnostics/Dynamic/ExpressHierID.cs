namespace EVRALIX.Project.Diagnostics.Dynamic
{
    public class ExpressHierID
    {
    }
}
