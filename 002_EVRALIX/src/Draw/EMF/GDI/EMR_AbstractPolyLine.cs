namespace EVRALIX.Draw.EMF.GDI
{
    using System;
    using System.Drawing;
    using SkiaSharp;

    /// <summary>
    /// Class for the MS-EMF file.  This class implements a portion of the specification for the EMR_*POLYLINE 
    /// and EMR_*POLYGON abstract records.
    /// </summary>
    public abstract class EMR_AbstractPolyLine : EVRALIX.Draw.EMF.GDI.EMR_AbstractShape
    {
        #region EMFRecord Overides

        /// <summary>
        /// Implements the Rendering of the PolyLine Data.
        /// </summary>
        /// <param name="emf">EMF Image Context.</param>
        public override void Render(EMFImage emf)
        {
            // Without a canvas there is nothing to draw on, so the current position is not
            // advanced either.
            if (emf.Canvas == null) return;
            
            // An empty point list returns before linePoints[0] is read and before the current
            // position is taken from the last point.
            if (Points.Length == 0) return;

            SKPointI[] linePoints;

            // The exact type check means only EMR_PolyLineTo and EMR_PolyLineTo16 are treated as
            // "To" records; a subclass of either would fall into the plain branch.
            bool polyLineTo = this.GetType().Equals(typeof(EMR_PolyLineTo))
                || this.GetType().Equals(typeof(EMR_PolyLineTo16));
            if (polyLineTo)
            {
                // TO should start at the last point and connect all of the points
                linePoints = new SKPointI[this.Points.Length + 1];

                // The current position becomes the first vertex, so three record points give four
                // path points and three drawn segments plus the lead-in segment.
                linePoints[0] = new SKPointI(emf.CurrentPosition.X, emf.CurrentPosition.Y);
                for (int i = 0; i < this.Points.Length; i++)
                {
                    linePoints[i+1] = new SKPointI(this.Points[i].X, this.Points[i].Y);
                }
            }
            else
            {
                // Plain polylines use only their own points; the current position is ignored and
                // left where it is.
                int pointCount = this.Points.Length;
                linePoints = new SKPointI[pointCount];
                for (int i = 0; i < pointCount; i++)
                {
                    linePoints[i] = new SKPointI(this.Points[i].X, this.Points[i].Y);
                }
            }
            // The stroke is drawn only when no path is being recorded; while one is, the points
            // are only appended to it.
            using (SKPath path = new SKPath())
            {
                path.MoveTo(linePoints[0].X, linePoints[0].Y);
                for (int i = 1; i < linePoints.Length; i++)
                    path.LineTo(linePoints[i].X, linePoints[i].Y);
                if (emf.CurrentPen != null && emf.Path == null)
                {
                    // Any exception from building or using the pen is swallowed so one bad pen
                    // does not stop replay of later records.
                    try
                    {
                        // The pen paint is created per call and disposed here, so it must not be
                        // kept after this block.
                        using (SKPaint paint = emf.GetROP2Pen())
                        {
                            if (paint != null)
                            {
                                emf.Canvas.DrawPath(path, paint);
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // While a path is being recorded the points go into it. A "To" record continues
                // the figure that ends at the current position, as EMR_LineTo does; otherwise a
                // fresh MoveTo starts a new figure.
                if (emf.Path != null)
                {
                    if (!polyLineTo || emf.Path.PointCount == 0 || emf.Path.LastPoint != linePoints[0])
                        emf.Path.MoveTo(linePoints[0].X, linePoints[0].Y);
                    for (int i = 1; i < linePoints.Length; i++)
                        emf.Path.LineTo(linePoints[i].X, linePoints[i].Y);
                }
            }

            // Only the "To" records move the current position, inside a path as well as outside;
            // plain polylines neither use nor change it.
            if (polyLineTo)
            {
                // The last record point becomes the new current position, not the prepended one.
                emf.CurrentPosition = this.Points[this.Points.Length - 1];
            }
        }

        public override string ToString()
        {
            return "Draw/Create PolyLine Path = " + Points.Length.ToString() + " Points";
        } // ToString

        #endregion EMFRecord Overides

    } // class EMR_AbstractPolyLine
} // namespace
