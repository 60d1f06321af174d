using EVRALIX.Project.Design;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// The selected ports.
    /// </summary>
    public class SelectedPortCollection : SelectedItemCollection<Port>
    {
    }
}
