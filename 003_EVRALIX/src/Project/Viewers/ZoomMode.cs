namespace EVRALIX.Project.Viewers
{
    /// <summary>
    /// The ZoomMode defines what size the image is shown at initially on the page.
    /// </summary>
    public enum ZoomMode
    {
        /// <summary>
        /// Fit the complete page on the screen.
        /// </summary>
        FitPage = 0,

        /// <summary>
        /// Fit the width of the page to the width of the display area.
        /// </summary>
        FitWidth,

        /// <summary>
        /// Zoom by a a percentage of the size of the page.
        /// </summary>
        ZoomPercent,

        /// <summary>
        /// Display the image with on image pixel per screen pixel.
        /// </summary>
        ActualSize,
    }
}
