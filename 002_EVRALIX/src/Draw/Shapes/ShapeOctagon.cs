/*
 * Defines an octagon drawn in a square: both bound setters force the height to equal the width,
 * CreatePath cuts the four corners, and the text box is a centred square.
 */
using SkiaSharp;

namespace EVRALIX.Draw.Shapes
{
    public class ShapeOctagon : Shape
    {

        public override ShapeType ShapeType => ShapeType.Octagon;

        public override SKRectI ShapeBounds
        {
            get
            {
                return this.shapeBounds;
            }
            set
            {
                base.ShapeBounds = new SKRectI(0, 0, value.Width, value.Width);
            }
        }

        public override SKRectI Bounds
        {
            get
            {
                return this.bounds;
            }
            set
            {
                base.Bounds = new SKRectI(value.Left, value.Top, value.Left + value.Width, value.Top + value.Width);
            }
        }


        public ShapeOctagon()
        {
        }

        protected override void CreatePath()
        {
            // Splits the width so the straight edges and the diagonal corner cuts come out about
            // the same length: width 100 gives side 41.4 and x 29.3, so topa = 29 and topb = 70.
            double side = bounds.Width / (1.0 + 0.5 * 1.4142135623730950488016887242097 / 0.5);
            double x = side / 1.4142135623730950488016887242097;
            path = new SKPath();
            SKPoint[] points = new SKPoint[8];
            int topa = (int)x;
            int topb = (int)(x + side);
            // Because the bounds are square, the width also serves as the bottom edge coordinate.
            int rightside = shapeBounds.Width;

            points[0] = new SKPoint(topa, 0);
            points[1] = new SKPoint(topb, 0);
            points[2] = new SKPoint(rightside, topa);
            points[3] = new SKPoint(rightside, topb);
            points[4] = new SKPoint(topb, rightside);
            points[5] = new SKPoint(topa, rightside);
            points[6] = new SKPoint(0, topb);
            points[7] = new SKPoint(0, topa);

            path.AddPoly(points, true);
        }

        protected override void CreateTextBox()
        {
            // Width 100 gives a 70-pixel square inset 15 on each side.
            int width = (int)((double)Bounds.Width * 0.7071067811865476);
            int lftpadding = (this.shapeBounds.Width - width) / 2;
            int toppadding = (this.shapeBounds.Height - width) / 2;
            this.TextBox = new SKRect(lftpadding, toppadding, lftpadding + width, toppadding + width);

        }
    }
}
