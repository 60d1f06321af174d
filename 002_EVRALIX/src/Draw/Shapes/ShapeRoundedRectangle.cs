/*
 * Rectangle with elliptical corners of radii HorzRadius and VertRadius, drawn as a sharp rectangle
 * unless both are positive. The radii come from XML import and are plain properties, so the path
 * reflects them only once CreatePath runs.
 */
using EVRALIX.Enums;
using EVRALIX.Xml;
using SkiaSharp;
using System;

namespace EVRALIX.Draw.Shapes
{
    public class ShapeRoundedRectangle : Shape, IXmlReader
    {
        public override ShapeType ShapeType => ShapeType.RoundedRectangle;
        public int HorzRadius { get; set; }
        public int VertRadius { get; set; }
        public ShapeRoundedRectangle()
        {
        }

        protected override void CreatePath()
        {
            this.path = new SKPath();
            if (HorzRadius > 0 && VertRadius > 0)
            {
                int width = this.shapeBounds.Width;
                int height = this.shapeBounds.Height;

                int rx = HorzRadius;
                int rx1 = width - rx;
                int rx2 = rx * 2;

                int ry = VertRadius;
                int ry1 = height - ry;
                int ry2 = ry * 2;

                // Each ArcTo draws a quarter oval of 2*rx by 2*ry in one corner and, since
                // forceMoveTo is false, first draws a straight line from the current point to the
                // arc's start. Width 200, height 100, rx 20 and ry 10 put the ovals at
                // (0,0,40,20), (160,0,200,20), (160,80,200,100) and (0,80,40,100).
                path.MoveTo(0, ry2);
                path.ArcTo(new SKRect(0, 0, rx2, ry2), 180, 90, false);
                path.LineTo(rx1, 0);
                path.ArcTo(new SKRect(rx1 - rx, 0, width, ry2), 270, 90, false);

                path.LineTo(width, ry1);
                path.ArcTo(new SKRect(width - rx2, height - ry2, width, height), 0, 90, false);

                path.LineTo(rx, height);
                path.ArcTo(new SKRect(0, height - ry2, rx2, height), 90, 90, false);
                path.Close();
            }
            else
            {
                path.AddRect(this.shapeBounds, SKPathDirection.Clockwise);
            }
        }

        protected override void CreateTextBox()
        {
            // Inset by 5 plus half the radius at top left and by 10 plus the full radius at bottom
            // right: 200 by 100 with radii 20 and 10 gives (15,10,170,80).
            TextBox = new SKRect(5 + (HorzRadius * 0.5f), 5 + (VertRadius * 0.5f), shapeBounds.Width - (10 + HorzRadius), shapeBounds.Height - (10 + VertRadius));
        }

        public override void RotateClockwise()
        {
            ShapeBounds = new SKRectI(0, 0, shapeBounds.Height, shapeBounds.Width);
        }

        public override void RotateCounterClockwise()
        {
            ShapeBounds = new SKRectI(0, 0, shapeBounds.Height, shapeBounds.Width);
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            if (!base.Import(reader, NodeName))
            {
                if (NodeName.Equals("HorzRadius")) { this.HorzRadius = reader.ReadIntNodeValue(NodeName); }
                else if (NodeName.Equals("VertRadius")) { this.VertRadius = reader.ReadIntNodeValue(NodeName); }
                else { return false; }
            }
            return true;
        }

    }
}
