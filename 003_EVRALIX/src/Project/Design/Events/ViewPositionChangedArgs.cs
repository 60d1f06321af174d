using System;
using System.Drawing;

namespace EVRALIX.Project.Design.Events
{
    /// <summary>
    /// Reports a new view position; read-only after construction, like the offset arguments.
    /// </summary>
    public class ViewPositionChangedArgs : EventArgs
    {
        private Point viewPosition;
        public Point ViewPosition
        {
            get { return viewPosition; }
        }

        public ViewPositionChangedArgs(Point ViewPosition)
        {
            viewPosition = ViewPosition;
        }
    }

    /// <summary>
    /// Zoom is a multiplier, not a percentage: 1 is actual size, so 150% is passed as 1.5.
    /// </summary>
    public class ZoomChangedArgs : EventArgs
    {
        /// <summary>
        /// Zoom multiplier (so a zoom of 2 mean twice the size and 0.5 half the size)
        /// </summary>
        private double zoom;

        public ZoomChangedArgs(double zoom)
        {
            this.zoom = zoom;
        }

        public double Zoom { get { return zoom; } }
    }
}
