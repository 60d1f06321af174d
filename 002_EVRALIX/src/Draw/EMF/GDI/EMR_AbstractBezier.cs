namespace EVRALIX.Draw.EMF.GDI
{
    using SkiaSharp;

    /// <summary>
    /// Base for cubic Bezier records; points after the first come in groups of three: two control
    /// points and an end point.
    /// </summary>
    public abstract class EMR_AbstractBezier : EMR_AbstractShape
    {
        public override void Render(EMFImage emf)
        {
            if (Points == null || Points.Length == 0)
                return;
            SKPointI[] points;
            SKPointI last;
            int startIndex;
            // The "To" variants start from the current position, so it is prepended as the curve's
            // first point.
            if (this.GetType().Equals(typeof(EMR_PolyBezierTo)) || this.GetType().Equals(typeof(EMR_PolyBezierTo16)))
            {
                points = new SKPointI[Points.Length + 1];
                points[0] = new SKPointI(emf.CurrentPosition.X, emf.CurrentPosition.Y);
                last = points[0];
                for (int i = 0; i < Points.Length; i++)
                {
                    points[i + 1] = Points[i];
                }
                startIndex = 1;
            }
            else
            {
                points = Points;
                last = points[0];
                startIndex = 1;
            }

            // While a path is being recorded the curves join it; otherwise a temporary path is
            // built and stroked.
            var path = emf.Path != null ? emf.Path : new SKPath();
            // The "To" variants MoveTo only on an empty path so a recorded path stays continuous;
            // plain beziers always start at their first point.
            if (path.PointCount == 0 || !(this.GetType().Equals(typeof(EMR_PolyBezierTo)) || this.GetType().Equals(typeof(EMR_PolyBezierTo16))))
                path.MoveTo(last.X, last.Y);
            // A trailing group of fewer than three points is ignored.
            for (int i = startIndex; i + 2 < points.Length; i += 3)
            {
                path.CubicTo(points[i].X, points[i].Y, points[i + 1].X, points[i + 1].Y, points[i + 2].X, points[i + 2].Y);
                last = points[i + 2];
            }
            if (emf.CurrentPen != null && emf.Path == null)
            {
                using (var p = emf.GetROP2Pen())
                {
                    if (p != null)
                        emf.Canvas?.DrawPath(path, p);
                }
            }
            // The "To" variants move the current position to the end of the last whole curve;
            // plain beziers neither use nor change it.
            if (this.GetType().Equals(typeof(EMR_PolyBezierTo)) || this.GetType().Equals(typeof(EMR_PolyBezierTo16)))
                emf.CurrentPosition = last;
        }

        public override string ToString()
        {
            return "Draw/Create PolyBezier Path = " + Points.Length;
        }
    }
}
