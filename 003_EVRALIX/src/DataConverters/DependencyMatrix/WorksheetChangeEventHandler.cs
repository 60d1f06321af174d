namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    /// Represents the method that will handle worksheet change events.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A <see cref="WorksheetChangeEventArgs" /> that contains worksheet change data.</param>
    public delegate void WorksheetChangeEventHandler(object sender, WorksheetChangeEventArgs e);
}
