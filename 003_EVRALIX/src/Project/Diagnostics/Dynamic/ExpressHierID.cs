namespace EVRALIX.Project.Diagnostics.Dynamic
{
    /// <summary>
    /// Base of the records the dynamic engine keeps per hierarchy entry (see ResourceFunc); it
    /// adds no members of its own.
    /// </summary>
    public class ExpressHierID
    {
    }
}
