using EVRALIX.Project.Design;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// The selected functions.
    /// </summary>
    public class SelectedFunctionCollection : SelectedItemCollection<Function>
    {
    }
}
