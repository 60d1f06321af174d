namespace EVRALIX.Project.Maintenance
{
    public class MaintenanceActionCollection
    {
    }
}
