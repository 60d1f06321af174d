namespace EVRALIX.Draw.EMF.GDI
{
    using SkiaSharp;

    /// <summary>
    /// Class for the MS-EMF file.  This class implements a portion of the specification for the 
    /// EMR_*POLYPOLYLINE and EMR_*POLYPOLYLINETO abstract record.
    /// </summary>
    public abstract class EMR_AbstractPolyPolyLine : EVRALIX.Draw.EMF.GDI.EMR_AbstractPolyShape
    {
       #region EMFRecord Overrides

        /// <summary>
        /// Implements the Rendering of the PolyPolyLine Data.
        /// </summary>
        /// <param name="emf">EMF Image Context.</param>
        public override void Render(EMFImage emf)
        {
            // Without a canvas the record has no effect.
            if (emf.Canvas == null) return;

            int numberOfPolylines = Points.Length;

            if (numberOfPolylines > 0)
            {
                // Each polyline is stroked as its own path, so the lines are never joined to each
                // other.
                for (int i = 0; i < numberOfPolylines; i++)
                {
                    SKPointI[] points = Points[i];
                    // Null or empty polylines are skipped so points[0] is never read from an empty
                    // array.
                    if (points == null || points.Length == 0) continue;

                    // Without a selected pen nothing is drawn at all, since polylines are never
                    // filled.
                    if (emf.CurrentPen != null)
                    {
                        using (SKPath path = new SKPath())
                        {
                            path.MoveTo(points[0].X, points[0].Y);
                            for (int j = 1; j < points.Length; j++) path.LineTo(points[j].X, points[j].Y);

                            // The pen paint is disposed after each polyline, so one is created per
                            // polyline.
                            using (SKPaint cp = emf.GetROP2Pen())
                            {
                                if (cp != null)
                                {
                                    emf.Canvas.DrawPath(path, cp);
                                }
                            }
                        }
                    }
                }
            }
        }

        public override string ToString()
        {
            return string.Format("Draw {0} PolyLine", Points.Length);
        } // ToString

        #endregion EMFRecord Overrides

    } // class EMR_AbstractPolyPolyLine
} // namespace
