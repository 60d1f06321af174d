using EVRALIX.Project.Maintenance;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// The selected repair item fault groups.
    /// </summary>
    public class SelectedRepairItemGroupCollection : SelectedItemCollection<FaultGroupRepairItemHashList>
    {
    }
}
