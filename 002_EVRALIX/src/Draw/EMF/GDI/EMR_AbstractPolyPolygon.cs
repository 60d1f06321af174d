namespace EVRALIX.Draw.EMF.GDI
{
    using System;
    using System.Drawing;

    using SkiaSharp;

    /// <summary>
    /// Class for the MS-EMF file.  This class implements a portion of the specification for the 
    /// EMR_*POLYPOLYGON abstract record.
    /// </summary>
    public abstract class EMR_AbstractPolyPolygon : EVRALIX.Draw.EMF.GDI.EMR_AbstractPolyShape
    {
        #region EMFRecord Overrides

        /// <summary>
        /// Implements the Rendering of the PolyPolygone Data.
        /// </summary>
        /// <param name="emf">EMF Image Context.</param>
        public override void Render(EMFImage emf)
        {
            // No canvas means nothing is drawn; this record does not touch the current position or
            // an open path.
            if (emf.Canvas == null) return;
            
            int numberOfPolygons = Points.Length;

            if (numberOfPolygons > 0)
            {
                // All polygons are built into one path, so the fill mode from the device context
                // decides which overlapping parts get filled, and an inner polygon can leave a hole.
                using (SKPath path = new SKPath() { FillType = emf.PolyFillMode })
                {
                    for(int i = 0; i < numberOfPolygons; i++)
                    {
                        SKPointI[] points = Points[i];
                        // Null or empty polygons are skipped instead of throwing on points[0].
                        if (points == null || points.Length == 0) continue;
                        path.MoveTo(points[0].X, points[0].Y);
                        for (int j = 1; j < points.Length; j++) path.LineTo(points[j].X, points[j].Y);
                        // Closing adds the edge from the last point back to the first, so the
                        // outline matches the filled area.
                        path.Close();
                    }

                    // The fill is drawn before the outline so the pen stroke stays on top of
                    // the brush.
                    if (emf.CurrentBrush != null)
                        emf.Canvas.DrawPath(path, emf.CurrentBrush);

                    if (emf.CurrentPen != null)
                    {
                        // The pen paint is disposed after the outline is drawn.
                        using (SKPaint boundryPaint = emf.GetROP2Pen())
                        {
                            if (boundryPaint != null)
                            {
                                emf.Canvas.DrawPath(path, boundryPaint);
                            }
                        }
                    }
                }
            }
        }


        public override String ToString()
        {
            return String.Format("Draw and Fill {0} Polygons", Points.Length);
        } // ToString

        #endregion EMFRecord Overrides

    } // class EMR_AbstractPolyPolygon
} // namespace
