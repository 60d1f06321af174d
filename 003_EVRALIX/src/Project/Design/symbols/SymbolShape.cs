/*
 * Stores one primitive of a vector symbol (a line, frame, oval, arc or polygon) as a shape type, a
 * fill style, an outline style and a list of points, and draws it with SkiaSharp. The same fields
 * are saved in two binary layouts that have identical byte order and differ only in which version
 * constant is written. They can also be loaded from XML node by node through IXmlReader. Paint
 * maps each point through AdjustedX and AdjustedY before drawing and gives up silently on any
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Project.Types;
using SkiaSharp;

namespace EVRALIX.Project.Design.symbols
{
    public class SymbolShape : ShapeVector, IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        /// <summary>
        /// Written as a 16-bit value at the start of each record; the readers skip it without
        /// checking it.
        /// </summary>
        static readonly short FILEVER = 100;
        static readonly short EmbeddedFILEVER = 100;

        /// <summary>
        /// Static, so every shape drawn with FillType.Background shares one background color.
        /// </summary>
        public static SKColor BackColor { get; set; } = SKColors.White;

        public override bool IsImage => false;

        public override VectorType VectorType => VectorType.Shape;

        public override bool IsFilled => FillType.IsFilled();

        public ShapeType ShapeType { get; set; } = ShapeType.Frame;

        public FillType FillType { get; set; }

        public OutlineType OutlineType { get; set; }

        public SymbolShape()
        {
        }

        public SymbolShape(ShapeType ShapeType, FillType FillType, OutlineType OutlineType)
            : base()
        {
            this.ShapeType = ShapeType;
            this.FillType = FillType;
            this.OutlineType = OutlineType;
        }

        // Deserialize from original format
        public void Read(ProjectReader reader)
        {
            // The layout is an Int16 version, three bytes for shape, fill and outline type, an
            // Int32 point count, then the points. The version is read and discarded.
            reader.ReadInt16();
            ShapeType = (ShapeType)reader.ReadByte();
            FillType = (FillType)reader.ReadByte();
            OutlineType = (OutlineType)reader.ReadByte();
            int size = reader.ReadInt32();

            // A negative count is rejected before Coordinates is replaced, so the existing points
            // stay in place on that error.
            if (size < 0)
            {
                throw new InvalidDataException("Invalid coordinate count in SymbolShape");
            }

            Coordinates = new List<SKPoint>();

            for (int i = 0; i < size; i++)
            {
                Coordinates.Add(reader.ReadPoint());
            }
        }
 
        // Serialize to original format
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write((byte)ShapeType);
            writer.Write((byte)FillType);
            writer.Write((byte)OutlineType);

            int size = Coordinates.Count; // do not change this

            writer.Write(size);

            for (int i = 0; i < size; i++)
            {
                writer.Write(Coordinates[i]);
            }

            // Bytes written: 2 for the version, 3 for the types and 4 for the count make 9, plus 8
            // per point, which assumes each point is written as two 4-byte values. Two points give
            // 25.
            return 9 + (size*8);
        }

        // Deserialize from embedded format
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            // Reads the same layout as Read, and the version is skipped here too.
            reader.ReadInt16();
            ShapeType = (ShapeType)reader.ReadByte();
            FillType = (FillType)reader.ReadByte();
            OutlineType = (OutlineType)reader.ReadByte();
            int size = reader.ReadInt32();

            if (size < 0)
            {
                throw new InvalidDataException("Invalid coordinate count in SymbolShape");
            }

            Coordinates = new List<SKPoint>();

            for (int i = 0; i < size; i++)
            {
                Coordinates.Add(reader.ReadPoint());
            }
        }
 
        // Serialize to embedded format
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            writer.Write((byte)ShapeType);
            writer.Write((byte)FillType);
            writer.Write((byte)OutlineType);

            int size = Coordinates.Count; // do not change this

            writer.Write(size);

            for (int i = 0; i < size; i++)
            {
                writer.Write(Coordinates[i]);
            }

            // Uses the same size formula as Write.
            return 9 + (size*8);
        }
 
        public override void Paint(SKCanvas g, ObjectAppearance Appearance)
        {
            try
            {
                // Outlines are always drawn in black. Fills use the appearance's foreground color,
                // except with FillType.Background, which uses the shared BackColor.
                SKColor TheForegroundColor = SKColors.Black;
                SKColor TheBackgroundColor = Appearance.ForegroundColor;

                if (FillType == FillType.Background)
                {
                    TheBackgroundColor = BackColor;
                }

                if (OutlineType == OutlineType.Foreground)
                {
                    TheForegroundColor = SKColors.Black;
                }

                switch (ShapeType)
                {
                    case ShapeType.Line:
                    {
                        // Each shape checks its minimum point count and throws. The empty catch at
                        // the end swallows the exception, so a shape with too few points draws
                        // nothing.
                        if (Coordinates.Count < 2)
                        {
                            throw new Exception("Invalid Coordinates SymbolShape Line");
                        }

                        using (SKPaint paintColor = new SKPaint { Color = TheForegroundColor, StrokeWidth = 1, Style = SKPaintStyle.Stroke, IsAntialias = true })
                        {
                            g.DrawLine(AdjustedX(0), AdjustedY(0), AdjustedX(1), AdjustedY(1), paintColor);
                        }
                        break;
                    }

                    case ShapeType.Frame:
                    {
                        if (Coordinates.Count < 2)
                        {
                            throw new Exception("Invalid Coordinates SymbolShape Frame");
                        }

                        // Corners are normalized so left is not above right and top is not above
                        // bottom: points (10, 20) and (4, 5) give left 4, top 5, right 10, bottom
                        // 20.
                        float x1 = AdjustedX(0);
                        float y1 = AdjustedY(0);
                        float x2 = AdjustedX(1);
                        float y2 = AdjustedY(1);

                        float x_left = x1;
                        float x_right = x2;

                        float y_top = y1;
                        float y_bottom = y2;

                        if (x2 < x1)
                        {
                            x_left = x2;
                            x_right = x1;
                        }

                        if (y2 < y1)
                        {
                            y_top = y2;
                            y_bottom = y1;
                        }

                        SKRect rectangle = new SKRect(x_left, y_top, x_right, y_bottom);

                        // The fill is drawn before the outline so the outline stays on top.
                        if (FillType.IsFilled())
                        {
                            using (SKPaint paintColor = new SKPaint { Color = TheBackgroundColor, Style = SKPaintStyle.StrokeAndFill, StrokeWidth = 1, IsAntialias = true })
                            {
                                g.DrawRect(rectangle, paintColor);
                            }
                        }

                        if (OutlineType.IsOutlined())
                        {
                            using (SKPaint paintColor = new SKPaint { Color = TheForegroundColor, Style = SKPaintStyle.Stroke, StrokeWidth = 1, IsAntialias = true })
                            {
                                g.DrawRect(rectangle, paintColor);
                            }
                        }
                        break;
                    }

                    case ShapeType.Oval:
                    {
                        if (Coordinates.Count < 2)
                        {
                            throw new Exception("Invalid Coordinates SymbolShape Oval");
                        }

                        // Uses the same corner normalization as Frame, and the oval is inscribed
                        // in that rectangle.
                        float x1 = AdjustedX(0);
                        float x2 = AdjustedX(1);
                        float y1 = AdjustedY(0);
                        float y2 = AdjustedY(1);

                        float x_left = x1;
                        float x_right = x2;

                        float y_top = y1;
                        float y_bottom = y2;

                        if (x2 < x1)
                        {
                            x_left = x2;
                            x_right = x1;
                        }

                        if (y2 < y1)
                        {
                            y_top = y2;
                            y_bottom = y1;
                        }

                        SKRect rectangle = new SKRect(x_left, y_top, x_right, y_bottom);

                        if (FillType.IsFilled())
                        {
                            using (SKPaint paintColor = new SKPaint { Color = TheBackgroundColor, Style = SKPaintStyle.StrokeAndFill, StrokeWidth = 1, IsAntialias = true })
                            {
                                g.DrawOval(rectangle, paintColor);
                            }
                        }

                        if (OutlineType.IsOutlined())
                        {
                            using (SKPaint paintColor = new SKPaint { Color = TheForegroundColor, Style = SKPaintStyle.Stroke, StrokeWidth = 1, IsAntialias = true })
                            {
                                g.DrawOval(rectangle, paintColor);
                            }
                        }
                        break;
                    }

                    case ShapeType.Arc:
                    {
                        if (Coordinates.Count < 3)
                        {
                            throw new Exception("Invalid Coordinates SymbolShape Arc");
                        }

                        // Point 0 is the center and point 1 gives the radii. Point 2 holds the
                        // start angle in X and the end angle in Y, and the sweep is their
                        // difference, so 30 to 120 gives 90.
                        float angle = Coordinates[2].X;
                        float sweepAngle = Coordinates[2].Y;
                        float originX = AdjustedX(0);
                        float originY = AdjustedY(0);
                        float sweep = sweepAngle - angle;

                        int clipSave = -1;

                        // Points 3 and 4, when present, give a clip box widened by 2 on every
                        // side. The canvas state is saved so the clip can be undone after drawing.
                        if (Coordinates.Count > 3)
                        {
                            float clipX1 = AdjustedX(3);
                            float clipX2 = AdjustedX(4);
                            float clipY1 = AdjustedY(3);
                            float clipY2 = AdjustedY(4);
                            float minX = Math.Min(clipX1, clipX2) - 2;
                            float minY = Math.Min(clipY1, clipY2) - 2;
                            float maxX = Math.Max(clipX1, clipX2) + 2;
                            float maxY = Math.Max(clipY1, clipY2) + 2;

                            SKRect clipRect = new SKRect(minX, minY, maxX, maxY);

                            clipSave = g.Save();
                            g.ClipRect(clipRect, SKClipOperation.Intersect);
                        }

                        float radiusX;
                        float radiusY;

                        // Radii are scaled and rounded half up through a short cast: 1.5 times 3
                        // is 4.5, plus 0.5 gives 5. When rotated, the X and Y radii swap and both
                        // angles move back by 90.
                        if (isRotated) // 90, 180, 270
                        {
                            radiusX = (short)((ShapeVector.scalex * Coordinates[1].Y) + 0.5);
                            radiusY = (short)((ShapeVector.scaley * Coordinates[1].X) + 0.5);
                            angle -= 90;
                            sweepAngle -= 90;
                        }
                        else
                        {
                            radiusX = (short)((ShapeVector.scalex * Coordinates[1].X) + 0.5);
                            radiusY = (short)((ShapeVector.scaley * Coordinates[1].Y) + 0.5);
                        }

                        // Each flip mirrors the start angle from the end angle and keeps the
                        // sweep. With start 30 and end 120, a horizontal flip gives start 60 and
                        // end 150; a vertical flip then works from those values.
                        if (isHorzFlipped)
                        {
                            angle = 180 - sweepAngle;
                            sweepAngle = angle + sweep;
                        }

                        if (isVertFlipped)
                        {
                            angle = 360 - sweepAngle;
                            sweepAngle = angle + sweep;
                        }

                        float x1 = originX - Math.Abs(radiusX);
                        float y1 = originY - Math.Abs(radiusY);
                        float x2 = Math.Abs(radiusX) * 2;
                        float y2 = Math.Abs(radiusY) * 2;

                        // Skia measures arc angles clockwise with y pointing down, so the start is
                        // taken from the arc's far end with its angle mirrored: start 0 with sweep
                        // 90 becomes 270. A negative result gets 360 added once.
                        angle = 360 - angle - sweep;

                        if (angle < 0)
                        {
                            angle += 360;
                        }

                        // A radius that rounds to zero skips the drawing, but the clip is still
                        // restored below.
                        if ((x2 > 0) && (y2 > 0))
                        {
                            SKRect rectangle = new SKRect(x1, y1, x1 + x2, y1 + y2);

                            if (FillType.IsFilled())
                            {
                                using (SKPath path = new SKPath())
                                {
                                    // The fill path starts at the center, so closing it yields a
                                    // pie wedge; the outline path below holds only the arc, with
                                    // no radius lines.
                                    path.MoveTo(rectangle.MidX, rectangle.MidY);
                                    path.ArcTo(rectangle, angle, sweep, false);
                                    path.Close();

                                    using (SKPaint paintColor = new SKPaint { Color = TheBackgroundColor, Style = SKPaintStyle.StrokeAndFill, StrokeWidth = 1, IsAntialias = true })
                                    {
                                        g.DrawPath(path, paintColor);
                                    }
                                }
                            }

                            if (OutlineType.IsOutlined())
                            {
                                using (SKPath path = new SKPath())
                                {
                                    path.ArcTo(rectangle, angle, sweep, false);

                                    using (SKPaint paintColor = new SKPaint { Color = TheForegroundColor, Style = SKPaintStyle.Stroke, StrokeWidth = 1, IsAntialias = true })
                                    {
                                        g.DrawPath(path, paintColor);
                                    }
                                }
                            }
                        }

                        // Save returns a non-negative count, while -1 marks that no clip was set.
                        if (clipSave >= 0)
                        {
                            g.RestoreToCount(clipSave);
                        }

                        break;
                    }

                    case ShapeType.Polygon:
                    {
                        if (Coordinates.Count < 3)
                        {
                            throw new Exception("Invalid Coordinates SymbolShape Polygon");
                        }

                        // The path joins the points in order, and Close adds the edge back to the
                        // first point.
                        using (SKPath path = new SKPath())
                        {
                            path.MoveTo(AdjustedX(0), AdjustedY(0));

                            for (int i = 1, size = Coordinates.Count; i < size; i++)
                            {
                                path.LineTo(AdjustedX(i), AdjustedY(i));
                            }

                            path.Close();

                            if (FillType.IsFilled())
                            {
                                using (SKPaint paintColor = new SKPaint { Color = TheBackgroundColor, Style = SKPaintStyle.StrokeAndFill, StrokeWidth = 1, IsAntialias = true })
                                {
                                    g.DrawPath(path, paintColor);
                                }
                            }

                            if (OutlineType.IsOutlined())
                            {
                                using (SKPaint paintColor = new SKPaint { Color = TheForegroundColor, Style = SKPaintStyle.Stroke, StrokeWidth = 1, IsAntialias = true })
                                {
                                    g.DrawPath(path, paintColor);
                                }
                            }
                        }
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        #region IXmlReader Members

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Each recognized node sets one property, and every Coordinates node appends one
            // point, so points build up in document order. A missing text value is parsed as an
            // empty string. Returns true for the four handled names and false for any other.
            if (NodeName.Equals("ShapeType"))
            {
                ShapeType = ShapeTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? "");
            }
            else if (NodeName.Equals("Fill_Type"))
            {
                FillType = FillTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? "");
            }
            else if (NodeName.Equals("Outline_Type"))
            {
                OutlineType = OutlineTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? "");
            }
            else if (NodeName.Equals("Coordinates"))
            {
                Coordinates.Add(reader.ReadAttributePointValue(NodeName));
            }
            else
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
