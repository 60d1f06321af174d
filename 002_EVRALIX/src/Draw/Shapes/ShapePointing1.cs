/*
 * Defines an arrow-like shape: a rectangular body with one side replaced by a point at that side's
 * middle. The first adjustment point sets where the slanted edges meet the body, its X for left or
 * right and its Y for up or down; without a usable value the path is the rectangle of Bounds.
 * Setting Direction rebuilds the path, and the flip and rotate overrides change Direction, then
 * mirror the adjustment point or reshape the shape bounds within Bounds.
 */
using EVRALIX.Enums;
using EVRALIX.Xml;
using SkiaSharp;
using System;

namespace EVRALIX.Draw.Shapes
{
    public class ShapePointing1 : Shape, IXmlReader
    {
        private ShapeDirection direction;

        public override ShapeType ShapeType => ShapeType.Pointing1;

        public ShapeDirection Direction
        {
            get
            {
                return this.direction;
            }
            set
            {
                this.direction = value;
                // Every direction change, including those made by the flip and rotate methods,
                // rebuilds the path at once.
                CreatePath();
            }
        }

        public ShapePointing1()
        {
        }

        protected override void CreatePath()
        {
            // An existing path is cleared and refilled rather than replaced; the builders below
            // create it only when it is still null, and directions outside the four cases leave it
            // empty.
            this.path?.Reset();
            switch (Direction)
            {
                case ShapeDirection.Left:
                    CreateLeftPointing();
                    return;
                case ShapeDirection.Right:
                    CreateRightPointing();
                    return;
                case ShapeDirection.Up:
                    CreateUpPointing();
                    return;
                case ShapeDirection.Down:
                    CreateDownPointing();
                    return;
                default:
                    return;
            }
        }

        private void CreateLeftPointing()
        {
            // With no adjustment points the path is left as CreatePath reset it, which may be
            // null.
            if (this.AdjustmentPoints == null)
            {
                return;
            }
            if (this.path == null)
            {
                this.path = new SKPath();
            }
            // Shape bounds 200 by 100 and X = 60 give the outline (0,50), (60,0), (200,0),
            // (200,100), (60,100). X at or beyond 200 is clamped, the two corner lines are skipped
            // and the outline becomes a triangle; X of 0 or less falls back to the rectangle.
            if (this.AdjustmentPoints.Length > 0 && this.AdjustmentPoints[0].X > 0)
            {
                float x = this.AdjustmentPoints[0].X;
                float width = this.shapeBounds.Width;
                if (x > width)
                {
                    x = width;
                }
                // Integer division happens before the float conversion, so an odd height of 101
                // puts the tip at 50.
                float y = (this.shapeBounds.Height / 2);
                float height = this.shapeBounds.Height;
                this.path.MoveTo(0, y);
                this.path.LineTo(x, 0);
                if (x < width)
                {
                    this.path.LineTo(width, 0);
                }
                this.path.LineTo(width, height);
                if (x < width)
                {
                    this.path.LineTo(x, height);
                }
                this.path.Close();
                return;
            }
            this.path.AddRect(this.Bounds, SKPathDirection.Clockwise);
        }



        private void CreateRightPointing()
        {
            if (this.AdjustmentPoints == null)
            {
                return;
            }
            if (this.path == null)
            {
                this.path = new SKPath();
            }
            // Mirror of the left case, with the tip on the right edge and X required below the
            // width: width 200 and X = 140 draw (200,50), (140,0), (0,0), (0,100), (140,100). X of
            // 0 or below gives a triangle.
            if (this.AdjustmentPoints.Length > 0 && this.AdjustmentPoints[0].X < this.shapeBounds.Width)
            {
                float x = this.AdjustmentPoints[0].X;
                float width = this.shapeBounds.Width;
                if (x < 0)
                {
                    x = 0;
                }
                float y = (this.shapeBounds.Height / 2);
                float height = this.shapeBounds.Height;
                this.path.MoveTo(width, y);
                this.path.LineTo(x, 0);
                if (x > 0)
                {
                    this.path.LineTo(0, 0);
                }
                this.path.LineTo(0, height);
                if (x > 0)
                {
                    this.path.LineTo(x, height);
                }
                this.path.Close();
                return;
            }
            this.path.AddRect(this.Bounds, SKPathDirection.Clockwise);
        }

        private void CreateUpPointing()
        {
            if (this.AdjustmentPoints == null)
            {
                return;
            }
            if (this.path == null)
            {
                this.path = new SKPath();
            }
            // Tip at the top centre, with Y where the shoulders meet the sides: width 200, height
            // 100 and Y = 40 give (100,0), (200,40), (200,100), (0,100), (0,40). Y of 0 or less
            // falls back to the rectangle.
            if (this.AdjustmentPoints.Length > 0 && this.AdjustmentPoints[0].Y > 0)
            {
                float x = (this.shapeBounds.Width / 2);
                float width = this.shapeBounds.Width;
                float y = this.AdjustmentPoints[0].Y;
                float height = this.shapeBounds.Height;
                if (y < 0)
                {
                    y = 0;
                }
                this.path.MoveTo(x, 0);
                this.path.LineTo(width, y);
                // When Y is at or past the height, the bottom-corner lines are skipped.
                if (y < height)
                {
                    this.path.LineTo(width, height);
                }
                this.path.LineTo(0, height);
                if (y < height)
                {
                    this.path.LineTo(0, y);
                }
                this.path.Close();
                return;
            }
            this.path.AddRect(this.Bounds, SKPathDirection.Clockwise);
        }

        private void CreateDownPointing()
        {
            if (this.AdjustmentPoints == null)
            {
                return;
            }
            if (this.path == null)
            {
                this.path = new SKPath();
            }
            // Tip at the bottom centre with the body above it: height 100 and Y = 60 give
            // (100,100), (0,60), (0,0), (200,0), (200,60). Y at or beyond the height falls back to
            // the rectangle.
            if (this.AdjustmentPoints.Length > 0 && this.AdjustmentPoints[0].Y < this.shapeBounds.Height)
            {
                float x = (this.shapeBounds.Width / 2);
                float width = this.shapeBounds.Width;
                float y = this.AdjustmentPoints[0].Y;
                float height = this.shapeBounds.Height;
                if (y > height)
                {
                    y = height;
                }
                this.path.MoveTo(x, height);
                this.path.LineTo(0, y);
                if (y > 0)
                {
                    this.path.LineTo(0, 0);
                }
                this.path.LineTo(width, 0);
                if (y > 0)
                {
                    this.path.LineTo(width, y);
                }
                this.path.Close();
                return;
            }
            this.path.AddRect(this.Bounds, SKPathDirection.Clockwise);
        }

        public override void FlipHorizontal()
        {
            // Nothing changes, not even Direction, when there are no adjustment points.
            if (this.AdjustmentPoints == null)
            {
                return;
            }
            // Only Left and Right swap; an Up or Down shape keeps its direction and is only
            // mirrored below.
            switch (this.direction)
            {
                case ShapeDirection.Left:
                    this.Direction = ShapeDirection.Right;
                    break;
                case ShapeDirection.Right:
                    this.Direction = ShapeDirection.Left;
                    break;
            }
            if (this.AdjustmentPoints.Length > 0)
            {
                SKPoint adj = this.AdjustmentPoints[0];
                // Mirrors the adjustment across the width of Bounds: width 200 turns X = 60 into
                // 140.
                this.AdjustmentPoints[0] = new SKPoint(Math.Abs(adj.X - this.bounds.Width), adj.Y);
            }
            // Mirrors the shape bounds within Bounds: with Bounds width 200, shape bounds starting
            // at 10 and 50 wide move to start at 140.
            float left = (float)(this.bounds.Width - (this.shapeBounds.Left + this.shapeBounds.Width));
            float y = (float)this.shapeBounds.Top;
            this.ShapeBounds = new SKRectI((int)left, (int)y, (int)(left + this.shapeBounds.Width), (int)(y + this.shapeBounds.Height));
        }

        public override void FlipVertical()
        {
            if (this.AdjustmentPoints == null)
            {
                return;
            }
            switch (this.direction)
            {
                case ShapeDirection.Up:
                    this.Direction = ShapeDirection.Down;
                    break;
                case ShapeDirection.Down:
                    this.Direction = ShapeDirection.Up;
                    break;
            }
            if (this.AdjustmentPoints.Length > 0)
            {
                SKPoint adj = this.AdjustmentPoints[0];
                this.AdjustmentPoints[0] = new SKPoint(adj.X, Math.Abs(adj.Y - this.bounds.Height));
            }
            // Same mirroring vertically: the new top is Bounds.Height minus the old bottom, and
            // the new bottom is Bounds.Height minus the old top.
            this.ShapeBounds = new SKRectI(this.shapeBounds.Left, this.bounds.Height - (this.shapeBounds.Top + this.shapeBounds.Height), this.shapeBounds.Left + this.shapeBounds.Width, this.bounds.Height - this.shapeBounds.Top);
        }

        public override void RotateCounterClockwise()
        {
            switch (this.direction)
            {
                case ShapeDirection.Left:
                    this.Direction = ShapeDirection.Down;
                    break;
                case ShapeDirection.Right:
                    this.Direction = ShapeDirection.Up;
                    break;
                case ShapeDirection.Up:
                    this.Direction = ShapeDirection.Left;
                    break;
                case ShapeDirection.Down:
                    this.Direction = ShapeDirection.Right;
                    break;
            }
            // The third and fourth arguments are the right and bottom edges, set to the old height
            // and width. Bounds 200 by 100 with shape bounds (0,0,200,100) give (0,0,100,200).
            ShapeBounds = new SKRectI(bounds.Height - (shapeBounds.Height + shapeBounds.Top), bounds.Width - (shapeBounds.Width + shapeBounds.Left), shapeBounds.Height, shapeBounds.Width);
        }

        public override void RotateClockwise()
        {
            switch (this.direction)
            {
                case ShapeDirection.Left:
                    this.Direction = ShapeDirection.Up;
                    break;
                case ShapeDirection.Right:
                    this.Direction = ShapeDirection.Down;
                    break;
                case ShapeDirection.Up:
                    this.Direction = ShapeDirection.Right;
                    break;
                case ShapeDirection.Down:
                    this.Direction = ShapeDirection.Left;
                    break;
            }

            // Same bounds formula as the counter-clockwise turn; only the direction mapping
            // differs.
            ShapeBounds = new SKRectI(bounds.Height - (shapeBounds.Height + shapeBounds.Top), bounds.Width - (shapeBounds.Width + shapeBounds.Left), shapeBounds.Height, shapeBounds.Width);
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            // Base nodes first; an unhandled Direction node is parsed here, any other unhandled
            // name returns false, and a missing value still counts as handled.
            if (!base.Import(reader, NodeName))
            {
                if (NodeName.Equals("Direction"))
                {
                    string val = reader.ReadTextNodeValue(NodeName);
                    if (val != null) { this.Direction = ShapeDirectionClass.ParseString(val); }
                }
                else { return false; }
            }
            return true;
        }

    }
}
