namespace EVRALIX.Project.Viewers
{
    /// <summary>
    /// The RefreshType is used to determined how to process the redrawing of the
    /// image on the screen. It is used to organize the thread processing.
    /// </summary>
    public enum RefreshType : byte
    {
        /// <summary>
        /// No redraw is needed.
        /// </summary>
        /// <remarks>
        /// Common when the mouse moves, but no changes to the image.
        /// </remarks>
        None = 0,

        /// <summary>
        /// Show the zoom box being used to specify a zoom area.
        /// </summary>
        RedrawFromZoomBox,

        /// <summary>
        /// The image in the buffer does not have to be redrawn, but the 
        /// image on the screen does.
        /// </summary>
        Redraw,

        /// <summary>
        /// The image is changed and needs to be redrawn and the buffered image being updated.
        /// </summary>
        Rebuffer,
    }
}
