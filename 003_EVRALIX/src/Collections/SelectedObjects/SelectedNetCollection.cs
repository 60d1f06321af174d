using EVRALIX.Project.Design;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// The selected nets.
    /// </summary>
    public class SelectedNetCollection : SelectedItemCollection<Net>
    {
    }
}
