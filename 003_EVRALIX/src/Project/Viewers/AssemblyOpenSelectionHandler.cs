namespace EVRALIX.Project.Viewers
{
    /// <summary>
    /// The event handler for assembly open selection events.
    /// </summary>
    public delegate void AssemblyOpenSelectionHandler(object sender, AssemblyOpenSelectionArgs e);

}
