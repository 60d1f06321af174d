/*
 * Defines a hexagon shape whose bounds keep a fixed width-to-height ratio, either flat-topped or
 * pointy-topped. The bound setters derive one dimension from the other, the orientation setter
 * reapplies both bounds and rebuilds the path, and CreatePath places six vertices inside the
 * derived shape bounds. XML import adds the orientation node on top of the base shape's nodes.
 */
using EVRALIX.Enums;
using EVRALIX.Xml;
using SkiaSharp;
using System;

namespace EVRALIX.Draw.Shapes
{
    public class ShapeHexagon : Shape, IXmlReader
    {
        public HexOrientation hexOrientation = new HexOrientation();

        public HexOrientation HexOrientation
        {
            get
            {
                return this.hexOrientation;
            }
            set
            {
                // Assigned first because the ShapeBounds and Bounds setters below read it to
                // choose which dimension to derive.
                this.hexOrientation = value;
                // Reassigning the current values reruns the overridden setters, so the derived
                // dimension is recomputed for the new orientation.
                this.ShapeBounds = this.shapeBounds;
                this.Bounds = this.bounds;
                CreatePath();
            }
        }

        public override ShapeType ShapeType => ShapeType.Hexagon;

        public override SKRectI ShapeBounds
        {
            get
            {
                return this.shapeBounds;
            }
            set
            {
                // Flat keeps the height and derives the width: height 100 gives width (int)(2 *
                // 100 * 0.57735) = 115. Any other orientation keeps the width and derives the
                // height the same way, and the Bounds setter does the same while keeping Left and
                // Top.
                if (hexOrientation == HexOrientation.Flat)
                {
                    base.ShapeBounds = new SKRectI(0, 0, (int)(2 * value.Height * 0.5773502691896257), value.Height);
                }
                else
                {
                    base.ShapeBounds = new SKRectI(0, 0, value.Width, (int)(2 * value.Width * 0.5773502691896257));
                }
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
                if (hexOrientation == HexOrientation.Flat)
                {
                    base.Bounds = new SKRectI(value.Left, value.Top, value.Left + (int)(2 * value.Height * 0.5773502691896257), value.Top + value.Height);
                }
                else
                {
                    base.Bounds = new SKRectI(value.Left, value.Top, value.Left + value.Width, value.Top + (int)(2 * value.Width * 0.5773502691896257));
                }
            }
        }


        public ShapeHexagon()
        {
        }

        protected override void CreatePath()
        {
            this.path = new SKPath();
            SKPoint[] points = new SKPoint[6];
            switch (this.hexOrientation)
            {
                case HexOrientation.Flat:
                    // Inset of the top and bottom edges: shape bounds 115 by 100 give x1 = 28, x2
                    // = 87 and y1 = 50, so the vertices run (28,0), (87,0), (115,50), (87,100),
                    // (28,100), (0,50).
                    int x1 = (int)(this.shapeBounds.Height * 0.5773502691896257 / 2);
                    int x3 = this.shapeBounds.Width;
                    int x2 = x3 - x1;
                    int y1 = (this.shapeBounds.Height / 2);
                    int y2 = this.shapeBounds.Height;

                    points[0] = new SKPoint(x1, 0);
                    points[1] = new SKPoint(x2, 0);
                    points[2] = new SKPoint(x3, y1);
                    points[3] = new SKPoint(x2, y2);
                    points[4] = new SKPoint(x1, y2);
                    points[5] = new SKPoint(0, y1);

                    this.path.AddPoly(points, true);
                    break;
                case HexOrientation.Pointy:
                    int x = this.shapeBounds.Width / 2;
                    int x4 = this.shapeBounds.Width;
                    // Same layout turned on the other axis: width 100 and height 115 give y3 = 28
                    // and y4 = 87.
                    int y3 = (int)(this.shapeBounds.Width * 0.5773502691896257 / 2);
                    int y5 = this.shapeBounds.Height;
                    int y4 = y5 - y3;

                    points[0] = new SKPoint(x, 0);
                    points[1] = new SKPoint(x4, y3);
                    points[2] = new SKPoint(x4, y4);
                    points[3] = new SKPoint(x, y5);
                    points[4] = new SKPoint(0, y4);
                    points[5] = new SKPoint(0, y3);

                    path.AddPoly(points, true);
                    break;
                default:
                    break;
            }
        }

        protected override void CreateTextBox()
        {
            // A square with a side of Bounds.Height times about 0.707, centred in the shape
            // bounds: height 100 and shape width 115 give side 70 and the box (22, 15, 92, 85).
            int width = (int)(Math.Sqrt(0.5) * Bounds.Height);
            int lftpadding = (this.shapeBounds.Width - width) / 2;
            int toppadding = (this.shapeBounds.Height - width) / 2;
            this.TextBox = new SKRect(lftpadding, toppadding, lftpadding + width, toppadding + width);
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Explicit interface implementation, so it is reached through IXmlReader. Base nodes
            // are tried first; an unhandled HexOrientation node is parsed here, any other
            // unhandled name returns false, and a missing value leaves the orientation unchanged
            // but still counts as handled.
            if (!base.Import(reader, NodeName))
            {
                if (NodeName.Equals("HexOrientation"))
                {
                    string val = reader.ReadTextNodeValue(NodeName);
                    if (val != null) { this.HexOrientation = HexOrientationClass.ParseString(val); }
                }
                else { return false; }
            }
            return true;
        }
    }
}
