/*
 * Holds the view state of a design surface (zoom, a scroll offset and a view position) and raises
 * an event when each is set. AdjustedX and AdjustedY add offset and view position to give the
 * combined origin. Initialize writes the backing fields directly, so a reset raises no events,
 * while the two-argument constructor goes through the setters.
 */
using System.Drawing;
using EVRALIX.Project.Design.Events;
using Avalonia;
using Point = System.Drawing.Point;

namespace EVRALIX.Project.Design
{
    public class DesignSetting
    {

        public event ZoomChangedHandler? ZoomChanged;
        protected virtual void OnZoomChanged(ZoomChangedArgs e)
        {
            ZoomChanged?.Invoke(this, e);
        }

        public event OffsetChangedHandler? OffsetChanged;
        protected virtual void OnOffsetChanged(OffsetChangedArgs e)
        {
            OffsetChanged?.Invoke(this, e);
        }

        public event ViewPositionChangedHandler? ViewPositionChanged;
        protected virtual void OnViewPositionChanged(ViewPositionChangedArgs e)
        {
            ViewPositionChanged?.Invoke(this, e);
        }

        private double zoom;
        public double Zoom
        {
            get { return zoom; }
            // Raises ZoomChanged on every assignment, even when the value is unchanged, unlike
            // Offset and ViewPosition.
            set {
                zoom = value;
                OnZoomChanged(new ZoomChangedArgs(value));
            }
        }
        private Point offset;
        public Point Offset
        {
            get { return offset; }
            set
            {
                // The old point is kept so the event fires only on a real change; the field is set
                // before raising, so handlers reading Offset see the new point.
                Point p = offset; 
                offset = value;
                if (p != value)
                {
                    OnOffsetChanged(new OffsetChangedArgs(value));
                }
                
            }
        }
        private Point viewPosition;
        public Point ViewPosition
        {
            get { return viewPosition; }
            set {
                Point p = viewPosition;
                viewPosition = value;
                if (p != value)
                {
                    OnViewPositionChanged(new ViewPositionChangedArgs(value));
                }

            }
        }


        public Thickness ActualMargin { get; set; }

        /// <summary>
        /// Example: offset (5,3) and view position (20,40) give AdjustedX 25 and AdjustedY 43.
        /// </summary>
        public int AdjustedX
        {
            get { return offset.X + viewPosition.X; }
        }
        public int AdjustedY
        {
            get { return offset.Y + viewPosition.Y; }
        }


        public bool IsStatusView { get; set; }


        /// <summary>
        /// Sets fields without their setters, so no change events fire; the margin is 10 on every
        /// side.
        /// </summary>
        public void Initialize()
        {
            zoom = 1.0;
            offset = new Point(0, 0);
            viewPosition = new Point(0, 0);

            ActualMargin = new Thickness(10);

            IsStatusView = false;
        }


        public DesignSetting()
        {
            Initialize();
        }
        /// <summary>
        /// Assigns through the setters, so change events are raised, but no handler can be attached
        /// yet during construction.
        /// </summary>
        public DesignSetting(double Zoom, Point Offset)
        {
            this.Zoom = Zoom;
            this.Offset = Offset;

            this.ViewPosition = new Point(0, 0);
            ActualMargin = new Thickness(10);

            IsStatusView = false;
        }


    }
}
