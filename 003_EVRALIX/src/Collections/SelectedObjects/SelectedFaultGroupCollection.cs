using EVRALIX.Project.Maintenance;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// The selected root failure fault groups.
    /// </summary>
    public class SelectedFaultGroupCollection : SelectedItemCollection<FaultGroup>
    {
    }
}
