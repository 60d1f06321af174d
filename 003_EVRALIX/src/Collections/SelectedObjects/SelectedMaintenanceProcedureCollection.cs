using EVRALIX.Project.Maintenance;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// The selected maintenance procedures.
    /// </summary>
    public class SelectedMaintenanceProcedureCollection : SelectedItemCollection<MaintenanceProcedure>
    {
    }
}
