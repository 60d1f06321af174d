/*
 * Plain rectangle filling its shape bounds; rotating either way swaps width and height at the
 * origin.
 */
using SkiaSharp;

namespace EVRALIX.Draw.Shapes
{
    public class ShapeRectangle : Shape
    {
        public override ShapeType ShapeType => ShapeType.Rectangle;

        public ShapeRectangle()
        {
        }

        protected override void CreatePath()
        {
            if (path == null)
                path = new SKPath();
            // The path object is reused, so it is reset before the rectangle is added.
            path.Reset();
            path.AddRect(this.shapeBounds, SKPathDirection.Clockwise);
        }

        protected override void CreateTextBox()
        {
            // The third and fourth arguments are right and bottom: shape bounds 100 by 60 give
            // (5,5,90,50), inset 5 at top left and 10 at bottom right.
            TextBox = new SKRect(5, 5, shapeBounds.Width - 10, shapeBounds.Height - 10);
        }

        public override void RotateClockwise()
        {
            ShapeBounds = new SKRectI(0, 0, shapeBounds.Height, shapeBounds.Width);
        }

        public override void RotateCounterClockwise()
        {
            ShapeBounds = new SKRectI(0, 0, shapeBounds.Height, shapeBounds.Width);
        }


    }
}
