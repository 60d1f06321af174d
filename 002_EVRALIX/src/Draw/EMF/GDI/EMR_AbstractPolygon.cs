/*
 * Renders a closed polygon from the shape's points, filling it with the current brush and then
 * outlining it with the ROP2 pen, using the image's polygon fill mode.
 */
namespace EVRALIX.Draw.EMF.GDI
{
    using SkiaSharp;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;

    public abstract class EMR_AbstractPolygon : EMR_AbstractShape
    {
        public override void Render(EMFImage emf)
        {
            if (emf.Canvas == null)
                return;
            if (Points.Length != 0)
            {
                using(var path = new SKPath { FillType = emf.PolyFillMode })
                {
                    path.MoveTo((float)Points[0].X, (float)Points[0].Y);

                    for (int i = 1; i < Points.Length; i++)
                        path.LineTo((float)Points[i].X, (float)Points[i].Y);

                    // Close joins the last point back to the first, so the points need no repeated
                    // end point.
                    path.Close();

                    // Fill is drawn before the outline so the stroke stays on top; each step is
                    // skipped when its brush or pen is null.
                    if (emf.CurrentBrush != null)
                        emf.Canvas.DrawPath(path, emf.CurrentBrush);
                    if (emf.CurrentPen != null)
                    {
                        using (var p = emf.GetROP2Pen())
                        {
                            if (p != null)
                                emf.Canvas.DrawPath(path, p);
                        }
                    }
                }
            }
        }
        public override string ToString()
        {
            return "Draw and Fill Polygon = " + Points.Length;
        }
    }
}
