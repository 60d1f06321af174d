namespace EVRALIX.Workbench
{
    /// <summary>
    /// The GUIDs a diagnostic had before, oldest first.
    /// </summary>
    public class GuidHistoryCollection : List<GuidHistoryRecord>
    {
    }
}
