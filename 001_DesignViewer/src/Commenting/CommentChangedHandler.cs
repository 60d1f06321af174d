namespace DesignViewer.Commenting
{
    /// <summary>
    /// Handles a change to a proposed value made in the editor or in a panel.
    /// </summary>
    public delegate void CommentChangedHandler(object sender, CommentChangedArgs e);
}
