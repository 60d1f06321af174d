namespace EVRALIX.Project.Viewers
{
    /// <summary>
    /// The handler of an event defining the current set of selected associations.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void AssociationsSelectedEventHandler(object sender, AssociationsSelectedEventArgs e);
}
