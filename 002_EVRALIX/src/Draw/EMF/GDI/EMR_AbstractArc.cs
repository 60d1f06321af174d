/*
 * Draws an elliptic arc inside a bounding box from a start angle and sweep, either appending it to
 * the open path (ArcTo only) or stroking it on the canvas with the ROP2 pen. GetAngle turns a
 * reference point into a whole-degree angle around a center.
 */
namespace EVRALIX.Draw.EMF.GDI
{
    using SkiaSharp;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;

    public abstract class EMR_AbstractArc : EMFRecord
    {
        public SKRectI Box { get; set; }
        public int StartAngle { get; set; }
        public int SweepAngle { get; set; }

        public override void Render(EMFImage emf)
        {
            int sweepAngle = this.SweepAngle;
            // Counter-clockwise mode shifts the sweep back a full turn, so 90 becomes -270.
            if (emf.ArcDirection == ArcDirection.CounterClockwise) { sweepAngle = sweepAngle - 360; }
            if (emf.CurrentPen != null)
            {
                var r = new SKRect(this.Box.Left, this.Box.Top, this.Box.Right, this.Box.Bottom);
                // Only reached with a pen set; ArcTo then extends the path and moves the current
                // position to the arc's end, truncated to integers.
                if (this is EMR_ArcTo && emf.Path != null)
                {
                    emf.Path.AddArc(r, StartAngle, sweepAngle);
                    SKPoint last = emf.Path.LastPoint;
                    emf.CurrentPosition = new SKPointI((int)last.X, (int)last.Y);
                }
                else {
                    using (var p = emf.GetROP2Pen())
                    {
                        if (p != null)
                            emf.Canvas?.DrawArc(r, StartAngle, sweepAngle, false, p);
                    }
                }
            }
        }
        public static int GetAngle(SKPoint Center, SKPoint AngleRef)
        {

            double a = System.Math.Abs(Center.X - AngleRef.X);
            double o = System.Math.Abs(Center.Y - AngleRef.Y);

            var h = System.Math.Sqrt(a * a + o * o);
            // Acos of the vertical leg over the distance gives 0 to 90 degrees; for center (0,0)
            // and point (10,10) that is 45, and the checks below turn it into 315.
            int angle = System.Convert.ToInt32(System.Math.Acos(o / h) * 180 / System.Math.PI);

            // A point left of the center mirrors the angle to 180 minus it; a point below the
            // center then takes 360 minus the result.
            if (Center.X > AngleRef.X)
            { //7,8,9
                angle = 180 - angle;
            }
            if (Center.Y < AngleRef.Y)
            { //1,4,5
                angle = 360 - angle;
            }
            return angle;

        }

        public override string ToString()
        {
            return $"Draw Arc From {StartAngle} to {StartAngle + SweepAngle} in {Box}.";
        }
    }
}
