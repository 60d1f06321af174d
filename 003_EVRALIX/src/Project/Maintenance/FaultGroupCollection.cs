namespace EVRALIX.Project.Maintenance
{
    public class FaultGroupCollection
    {
    }
}
