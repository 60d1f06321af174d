using EVRALIX.Project.Tests;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// The selected tests.
    /// </summary>
    public class SelectedTestCollection : SelectedItemCollection<Test>
    {
    }
}
