using System;

namespace EVRALIX.Project.Viewers
{
    /// <summary>
    /// Interface IViewZoomController provides the interface into a control for managing
    /// the zooming into and out of an image or page that is being displayed.
    /// </summary>
    public interface IViewZoomController
    {
        /// <summary>
        /// Gets or sets how the view is scaled.
        /// </summary>
        ZoomMode ZoomMode { get; set; }

        /// <summary>
        /// Gets the current zoom percentage.
        /// </summary>
        double Zoom { get; }

        /// <summary>
        /// Set the zoom to a specific percentage value.
        /// </summary>
        /// <param name="zoom"></param>
        void ZoomToPercent(double zoom);

        /// <summary>
        /// The zoom mode has changed.
        /// </summary>
        event EventHandler ZoomModeChanged;
    }
}
