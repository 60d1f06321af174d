/*
 * Isosceles triangle filling its shape bounds, with the apex at the middle of one side and the
 * base along the opposite side. Setting Direction rebuilds the path; flips swap the direction only
 * along their own axis, and rotations remap the direction and then swap width and height at the
 * origin. XML import adds a Direction node.
 */
using EVRALIX.Enums;
using EVRALIX.Xml;
using SkiaSharp;
using System;

namespace EVRALIX.Draw.Shapes
{
    public class ShapeTriangle : Shape, IXmlReader
    {
        private ShapeDirection direction;


        public override ShapeType ShapeType => ShapeType.Triangle;

        public ShapeDirection Direction
        {
            get
            {
                return this.direction;
            }
            set
            {
                this.direction = value;
                // Every direction change, including those from the flip and rotate methods,
                // rebuilds the path immediately.
                CreatePath();
            }
        }

        public ShapeTriangle()
        {
        }

        protected override void CreatePath()
        {
            // The existing path is reused and cleared; each builder creates it only while it is
            // still null, and directions outside the four cases leave it empty or null.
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
            if (this.path == null)
            {
                this.path = new SKPath();
            }

            int width = shapeBounds.Width;
            // Integer division, so height 101 puts the apex at y = 50. Width 200 and height 100
            // give (0,50), (200,0), (200,100).
            int midY = (this.shapeBounds.Height / 2);
            int height = this.shapeBounds.Height;
            this.path.MoveTo(0, midY);
            this.path.LineTo(width, 0);
            this.path.LineTo(width, height);
            this.path.Close();
        }

        private void CreateRightPointing()
        {
            if (this.path == null)
            {
                this.path = new SKPath();
            }
            int width = shapeBounds.Width;
            int midY = (this.shapeBounds.Height / 2);
            int height = this.shapeBounds.Height;
            // Apex on the right edge, base along x = 0.
            this.path.MoveTo(width, midY);
            this.path.LineTo(0, 0);
            this.path.LineTo(0, height);
            this.path.Close();
        }

        private void CreateUpPointing()
        {
            if (this.path == null)
            {
                this.path = new SKPath();
            }

            int midX = (this.shapeBounds.Width / 2);
            int width = this.shapeBounds.Width;
            int height = this.shapeBounds.Height;
            // Apex at the top centre: width 200 and height 100 give (100,0), (200,100), (0,100).
            this.path.MoveTo(midX, 0);
            this.path.LineTo(width, height);
            this.path.LineTo(0, height);
            this.path.Close();
        }

        private void CreateDownPointing()
        {
            if (this.path == null)
            {
                this.path = new SKPath();
            }

            int midX = (this.shapeBounds.Width / 2);
            int width = this.shapeBounds.Width;
            int height = this.shapeBounds.Height;
            // Apex at the bottom centre with the base along y = 0.
            this.path.MoveTo(midX, height);
            this.path.LineTo(0, 0);
            this.path.LineTo(width, 0);
            this.path.Close();
        }

        protected override void CreateTextBox()
        {
            // Fixed fractions of the shape bounds, the same for every direction: 100 by 90 gives
            // left 17, top 30.6, width 66 and height 59.4, so the box ends at (83, 90).
            float left = shapeBounds.Width * 0.17f;
            float top = shapeBounds.Height * 0.34f;
            float width = shapeBounds.Width * 0.66f;
            float height = shapeBounds.Height * 0.66f;

            TextBox = new SKRect(left, top, left + width, top + height);
        }

        public override void FlipHorizontal()
        {
            // Up and Down are unchanged by a horizontal flip, and the bounds stay as they are.
            switch (this.direction)
            {
                case ShapeDirection.Left:
                    this.Direction = ShapeDirection.Right;
                    break;
                case ShapeDirection.Right:
                    this.Direction = ShapeDirection.Left;
                    break;
            }
        }

        public override void FlipVertical()
        {
            // Left and Right are unchanged by a vertical flip.
            switch (this.direction)
            {
                case ShapeDirection.Up:
                    this.Direction = ShapeDirection.Down;
                    break;
                case ShapeDirection.Down:
                    this.Direction = ShapeDirection.Up;
                    break;
            }
        }

        public override void RotateCounterClockwise()
        {
            // Maps Left to Down, Right to Up, Up to Left and Down to Right.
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
            // Swaps width and height at the origin: shape bounds 200 by 100 become (0,0,100,200).
            this.ShapeBounds = new SKRectI(0, 0, shapeBounds.Height, shapeBounds.Width);
        }

        public override void RotateClockwise()
        {
            // Maps Left to Up, Right to Down, Up to Right and Down to Left, the inverse of the
            // counter-clockwise turn.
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
            this.ShapeBounds = new SKRectI(0, 0, shapeBounds.Height, shapeBounds.Width);
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            // Base nodes first; an unhandled Direction node is parsed here, other unhandled names
            // return false, and a missing value still counts as handled.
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
