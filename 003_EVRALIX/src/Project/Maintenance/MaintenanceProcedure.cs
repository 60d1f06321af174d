namespace EVRALIX.Project.Maintenance
{
    public class MaintenanceProcedure
    {
    }
}
