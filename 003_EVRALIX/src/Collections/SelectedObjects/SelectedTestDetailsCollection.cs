using EVRALIX.Project.Tests;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// The selected test details.
    /// </summary>
    public class SelectedTestDetailsCollection : SelectedItemCollection<TestDetails>
    {
    }
}
