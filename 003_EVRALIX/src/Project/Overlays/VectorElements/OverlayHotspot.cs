/*
 * Represents a hotspot marker as a location plus an optional size. Whether the size is set decides
 * the area it is hit-tested and painted in. With a positive width and height, the area is a
 * rectangle of that size centred on the location. Otherwise it is a fixed 20-pixel square in view
 * space around the location. GetSpot, both GetRegionSpot overloads and PaintScaled turn this into
 * rectangles for the four rotations. Paint and PaintScaled fill them as gradient ovals. One
 * committed click in AddPoint creates the hotspot and ends editing. It is saved as an XML
 * rectangle and in a versioned binary form where version 100 data has no size.
 */
using System.Xml;
using EVRALIX.Draw;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using EVRALIX.Project.Layout;

namespace EVRALIX.Project.Overlays.VectorElements
{
    public sealed class OverlayHotspot : AbstractVectorElement, IDSISerializer
    {

        private static readonly short FILEVER = 101;
        /// <summary>
        /// Used as the centre when drawing and hit-testing, and as the top-left corner in WriteXml
        /// and GetBounds.
        /// </summary>
        private SKPoint location;
        /// <summary>
        /// Set when the hotspot is created and through the Spot property.
        /// </summary>
        private SKRect spot;
        /// <summary>
        /// A public field beside the Size property; writing the field directly skips the
        /// UpdateRequired flag that the property sets.
        /// </summary>
        public SKSize size;
        public SKPoint Location
        {
            get { return location; }
            set
            {
                if (location != value)
                {
                    location = value;
                    UpdateRequired = true;
                }
            }
        }
        public SKRect Spot
        {
            get { return spot; }
            set
            {
                // Unlike Location and Size, assigning Spot does not touch UpdateRequired.
                spot = value;
            }
        }

        public SKSize Size
        {
            get { return size; }
            set
            {
                if (size != value)
                {
                    size = value;
                    UpdateRequired = true;
                }
            }
        }

        #region constructor

        public OverlayHotspot()
        {
            location = new SKPoint();
            size = new SKSize();
        }

        public OverlayHotspot(SKPoint location, SKSize size)
        {
            this.location = location;
            this.size = size;
        }

        public OverlayHotspot(SKPointI location, SKSizeI size)
        {
            // SKPointI and SKSizeI convert implicitly to their float forms.
            this.location = location;
            this.size = size;
        }

        public OverlayHotspot(float x, float y)
        {
            location = new SKPoint(x, y);
            size = new SKSize();
        }

        public OverlayHotspot(int x, int y)
        {
            location = new SKPoint(x, y);
            size = new SKSize();
        }
        #endregion constructor

        #region XML
        public OverlayHotspot(MlReader reader, string EndNode)
        {
            // Attributes are always read under the name "Hotspot"; EndNode only tells the reader
            // where the element ends. The rectangle's top-left becomes the location and its width
            // and height become the size.
            var rect = reader.ReadAttributeRectangleFValue("Hotspot");
            location = rect.Location;
            size = rect.Size;

            reader.ReadToEndElement(EndNode);
        }


        public override void WriteXml(XmlWriter writer)
        {
            // Writes location as the top-left corner and location plus size as the bottom-right,
            // which the XML constructor turns back into the same location and size.
            var rect = new SKRect(location.X, location.Y, location.X + size.Width, location.Y + size.Height);

            MlWriter.WriteAttributeRectangleValue(writer, rect, "Hotspot");
        }
        #endregion XML


        public override void AddVectorToPath(SKPath path)
        {
            // A zero or negative dimension adds nothing to the path. Otherwise the rectangle is
            // centred on the location; e.g. location (100, 50) and size (20, 10) give (90, 45,
            // 110, 55).
            if (size.Width > 0 && size.Height > 0)
            {
                path.AddRect(new SKRect(location.X - (size.Width/2.0f), location.Y - (size.Height / 2.0f), location.X + (size.Width / 2.0f), location.Y + (size.Height / 2.0f)));
            }
        }

        public override void AddScaledVectorToPath(SKPath path, SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
        {
            if (size.Width > 0 && size.Height > 0)
            {
                // Scales the top-left corner of the centred rectangle about scalePoint, adds the
                // drag, then multiplies the size by the scale; e.g. corner x 90, scalePoint.X 0,
                // xscale 2, dragx 0 gives x 180 and width 40.
                var scaleLocation = new SKPoint(location.X - (size.Width / 2.0f), location.Y - (size.Height / 2.0f));
                var scaleSize = new SKSize(size.Width, size.Height);

                var x = dragx + scalePoint.X + (scaleLocation.X - scalePoint.X) * xscale;
                var y = dragy + scalePoint.Y + (scaleLocation.Y - scalePoint.Y) * yscale;
                path.AddRect(new SKRect(x, y, x + scaleSize.Width * xscale, y + scaleSize.Height * yscale));
            }
        }


        public override string ToString()
        {
            return string.Format("Hotspot Element: Location({0:0}, {1:0}) Size({2:0}, {3:0})", location.X, location.Y, Size.Width, Size.Height);
        }

        public override void AddPoint(SKPoint point, bool IsTempPoint, Scale scale)
        {
            var spoint = new SKPoint(point.X/scale.XScale, point.Y/scale.YScale);

            if (IsCreating)
            {
                if (awaitingFirstPoint)
                {
                    if (!IsTempPoint)
                    {
                        Location = spoint;

                        // Five view pixels each way, converted to element units; at XScale 2 that
                        // is 2.5.
                        var rx = 5.0f / scale.XScale;
                        var ry = 5.0f / scale.YScale;

                        spot = new SKRect(Location.X - rx, Location.Y - ry, Location.X + rx, Location.Y + ry);

                        awaitingFirstPoint = false;

                        // A hotspot needs only one point, so the first committed click both places
                        // it and ends editing.
                        EndEditing();
                    }
                }
            }
            else
            if (IsEditing)
            {
                if (awaitingFirstPoint)
                {
                    if (!IsTempPoint)
                    {
                        // Passes the raw view point together with the scale, not the converted
                        // spoint.
                        SetEditTypeByPoint(point, scale);
                        awaitingFirstPoint = false;
                    }
                }
                else
                {
                    switch (EditType)
                    {
                        case EditType.PointDrag:
                            {
                                // Writes the field directly, so a point drag puts the centre under
                                // the pointer without setting UpdateRequired.
                                location = spoint;
                            }
                            break;
                    }
                }
            }
            Invalidate();
        }

        public override void Drag(float x, float y)
        {
            // SKPoint is a mutable struct held in a field, so its X and Y can be changed in place.
            location.X = location.X + x;
            location.Y = location.Y + y;
            UpdateRequired = true;
        }

        public override void PaintSelectionPoints(SKCanvas canvas, Scale scale, SKPoint offset, bool paintPath)
        {
            // Only one handle, at the location converted to view pixels and shifted by offset.
            PaintSelectionPoint(canvas, new SKPoint(location.X * scale.XScale + offset.X, location.Y * scale.YScale + offset.Y));
        }

        public override void SetEditTypeByPoint(SKPoint p, Scale scale)
        {
            // A one-element group, so the only point the base helper can pick is the location.
            var spoint = new SKPoint[1] { location };

            SetEditTypeForPointGroupByPoint(spoint, p, scale);
        }

        public override bool CheckForDragState(SKPoint p, Scale scale)
        {
            // Hit-tests against the area in scaled coordinates with no view position and no
            // rotation applied.
            return CheckDragStateForRectangleByPoint(GetRegionSpot(scale, Rotation.None), p, scale);

        }

        public void Read(ProjectReader reader)
        {
            // Version 100 stored only location; from 101 the size follows it.
            var version = reader.ReadInt16();
            location = reader.ReadPointF();
            if (version >= 101)
                size = reader.ReadSizeF();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(location);
            writer.Write(size);
            // 18 bytes: a 2-byte version, then the location and the size as two 4-byte floats each.
            return 18;
        }

        internal override void Scale(float xscale, float yscale)
        {
        }

        internal override void GroupDragScale(SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
        {
            // Moves the location about scalePoint and adds the drag, the same formula the other
            // elements use for their corners.
            location = new SKPoint(dragx + scalePoint.X + (location.X - scalePoint.X) * xscale,
                dragy + scalePoint.Y + (location.Y - scalePoint.Y) * yscale);

            var width = size.Width * xscale;
            // A negative scale leaves a negative size, so it is made positive. Unlike the ellipse,
            // the location is not shifted afterwards; e.g. width 20 with xscale -1 becomes 20
            // again.
            if (width < 0 && xscale < 0) width = -width;
            var height = size.Height * yscale;
            if (height < 0 && yscale < 0) height = -height;
            size = new SKSize(width, height);

            UpdateRequired = true;
        }

        public void Paint(SKCanvas canvas, ImageViewLayout layout, SKColor color)
        {
            // The spot is already in view coordinates, including ViewPosition and rotation.
            var rect = GetSpot(layout);

            using (var path = new SKPath())
            {
                path.AddOval(rect);

                using (SKPaint paint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    IsAntialias = true
                })
                {
                    // The gradient fades within a 10-pixel radius from the opaque darkened colour
                    // to the same colour at alpha 25. Clamp keeps the faint colour across the rest
                    // of a larger spot.
                    var color1 = color.Darken(50).WithAlpha(255);
                    var color2 = color.Darken(50).WithAlpha(25);
                    using (var shader = SKShader.CreateRadialGradient(new SKPoint(rect.MidX, rect.MidY), 10.0f, new SKColor[] { color1, color2}, null, SKShaderTileMode.Clamp))
                    {
                        paint.Shader = shader;


                        canvas.DrawOval(rect, paint);
                    }
                }
            }
        }

        public void PaintScaled(SKCanvas canvas, ImageViewLayout layout, SKColor color, SKPoint scalePoint, float xs, float ys, float dragx, float dragy)
        {
            // scalePoint is in element units, so it is converted to view pixels before use.
            var xscale = layout.Scale.XScale;
            var yscale = layout.Scale.YScale;

            var pointx = scalePoint.X * xscale;
            var pointy = scalePoint.Y * yscale;

            var rect = GetSpot(layout);

            // ViewPosition is taken off first so the centre is transformed relative to the image
            // origin, and it is added back afterwards.
            rect.Offset(-layout.ViewPosition.X, -layout.ViewPosition.Y);

            // Scales the spot's centre about scalePoint by xs and ys, then adds the drag converted
            // to pixels; the spot keeps its size. For example, centre x 60, pointx 20, xs 2, drag
            // 0 gives a new centre of 20 + 80 = 100.
            rect.Location = new SKPoint(
                (dragx * xscale) + pointx + ((rect.Left + (rect.Width / 2.0f)) - pointx) * xs - (rect.Width / 2.0f),
                (dragy * yscale) + pointy + ((rect.Top + (rect.Height / 2.0f)) - pointy) * ys - (rect.Height / 2.0f));

            rect.Offset(layout.ViewPosition.X, layout.ViewPosition.Y);

            using (var path = new SKPath())
            {
                path.AddOval(rect);

                using (SKPaint paint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    IsAntialias = true
                })
                {
                    var color1 = color.Darken(50).WithAlpha(255);
                    var color2 = color.Darken(50).WithAlpha(25);
                    using (var shader = SKShader.CreateRadialGradient(new SKPoint(rect.MidX, rect.MidY), 10.0f, new SKColor[] { color1, color2 }, null, SKShaderTileMode.Clamp))
                    {
                        paint.Shader = shader;


                        canvas.DrawOval(rect, paint);
                    }
                }
            }
        }

        public SKRect GetSpot(ImageViewLayout layout)
        {
            // Defaults for a hotspot with no size: left and top are moved 10 pixels back from the
            // centre and the box is 20 pixels wide, which centres it. A positive size zeroes both
            // and uses the scaled size instead.
            var inflateWidth = 20.0f;
            var inflateHeight = 10.0f;
            var tsWidth = 0.0f;
            var tsHeight = 0.0f;

            if (size.Width > 0 && size.Height > 0)
            {
                tsWidth = size.Width;
                tsHeight = size.Height;
                inflateWidth = 0.0f;
                inflateHeight = 0.0f;
            }

            float left, top;
            switch (layout.Rotation)
            {
                default:
                case Rotation.None:
                    // With no size, location (100, 50), scale 2 and ViewPosition (30, 40) give
                    // left 30 + 200 - 10 = 220 and top 40 + 100 - 10 = 130. The result is the
                    // square (220, 130, 240, 150).
                    left = layout.ViewPosition.X + (Location.X - (tsWidth / 2.0f)) * layout.Scale.XScale - inflateHeight;
                    top = layout.ViewPosition.Y + (Location.Y - (tsHeight / 2.0f)) * layout.Scale.YScale - inflateHeight;

                    return new SKRect(left, top, left + inflateWidth + (tsWidth * layout.Scale.XScale), top + inflateWidth + (tsHeight * layout.Scale.YScale));

                case Rotation.Rotated90:
                    // Swaps the axes. Horizontal position comes from 10000 minus Location.Y,
                    // vertical from Location.X, and the width and height of the size trade places.
                    left = layout.ViewPosition.X + ((10000.0f - Location.Y) - (tsHeight / 2.0f)) * layout.Scale.XScale - inflateHeight;
                    top = layout.ViewPosition.Y + (Location.X - (tsWidth / 2.0f)) * layout.Scale.YScale - inflateHeight;

                    return new SKRect(left, top, left + inflateWidth + (tsHeight * layout.Scale.XScale), top + inflateWidth + (tsWidth * layout.Scale.YScale));

                case Rotation.Rotated180:
                    // Keeps the axes but takes both positions as 10000 minus the coordinate.
                    left = layout.ViewPosition.X + ((10000.0f - Location.X) - (tsWidth / 2.0f)) * layout.Scale.XScale - inflateHeight;
                    top = layout.ViewPosition.Y + ((10000.0f - Location.Y) - (tsHeight / 2.0f)) * layout.Scale.YScale - inflateHeight;

                    return new SKRect(left, top, left + inflateWidth + (tsWidth * layout.Scale.XScale), top + inflateWidth + (tsHeight * layout.Scale.YScale));

                case Rotation.Rotated270:
                    // Swaps the axes the other way. Horizontal comes from Location.Y, vertical
                    // from 10000 minus Location.X, and width and height again trade places.
                    left = layout.ViewPosition.X + (Location.Y - (tsHeight / 2.0f)) * layout.Scale.XScale - inflateHeight;
                    top = layout.ViewPosition.Y + ((10000.0f - Location.X) - (tsWidth / 2.0f)) * layout.Scale.YScale - inflateHeight;

                    return new SKRect(left, top, left + inflateWidth + (tsHeight * layout.Scale.XScale), top + inflateWidth + (tsWidth * layout.Scale.YScale));
            }
        }

        public SKRect GetRegionSpot(ImageViewLayout layout)
        {
            // Same calculation as GetSpot but without ViewPosition, giving the area relative to
            // the image origin.
            var inflateWidth = 20.0f;
            var inflateHeight = 10.0f;
            var tsWidth = 0.0f;
            var tsHeight = 0.0f;

            if (size.Width > 0 && size.Height > 0)
            {
                tsWidth = size.Width;
                tsHeight = size.Height;
                inflateWidth = 0.0f;
                inflateHeight = 0.0f;
            }

            float left, top;
            switch (layout.Rotation)
            {
                default:
                case Rotation.None:
                    left = (Location.X - (tsWidth / 2.0f)) * layout.Scale.XScale - inflateHeight;
                    top = (Location.Y - (tsHeight / 2.0f)) * layout.Scale.YScale - inflateHeight;

                    return new SKRect(left, top, left + inflateWidth + (tsWidth * layout.Scale.XScale), top + inflateWidth + (tsHeight * layout.Scale.YScale));

                case Rotation.Rotated90:
                    left = ((10000.0f - Location.Y) - (tsHeight / 2.0f)) * layout.Scale.XScale - inflateHeight;
                    top = (Location.X - (tsWidth / 2.0f)) * layout.Scale.YScale - inflateHeight;

                    return new SKRect(left, top, left + inflateWidth + (tsHeight * layout.Scale.XScale), top + inflateWidth + (tsWidth * layout.Scale.YScale));

                case Rotation.Rotated180:
                    left = ((10000.0f - Location.X) - (tsWidth / 2.0f)) * layout.Scale.XScale - inflateHeight;
                    top = ((10000.0f - Location.Y) - (tsHeight / 2.0f)) * layout.Scale.YScale - inflateHeight;

                    return new SKRect(left, top, left + inflateWidth + (tsWidth * layout.Scale.XScale), top + inflateWidth + (tsHeight * layout.Scale.YScale));

                case Rotation.Rotated270:
                    left = (Location.Y - (tsHeight / 2.0f)) * layout.Scale.XScale - inflateHeight;
                    top = ((10000.0f - Location.X) - (tsWidth / 2.0f)) * layout.Scale.YScale - inflateHeight;

                    return new SKRect(left, top, left + inflateWidth + (tsHeight * layout.Scale.XScale), top + inflateWidth + (tsWidth * layout.Scale.YScale));

            }
        }
        
        /// <summary>
        /// Same as the layout overload, with scale and rotation passed in directly;
        /// CheckForDragState uses it with Rotation.None.
        /// </summary>
        public SKRect GetRegionSpot(Scale scale, Rotation rotation)
        {
            var inflateWidth = 20.0f;
            var inflateHeight = 10.0f;
            var tsWidth = 0.0f;
            var tsHeight = 0.0f;

            if (size.Width > 0 && size.Height > 0)
            {
                tsWidth = size.Width;
                tsHeight = size.Height;
                inflateWidth = 0.0f;
                inflateHeight = 0.0f;
            }

            float left, top;
            switch (rotation)
            {
                default:
                case Rotation.None:
                    left = (Location.X - (tsWidth / 2.0f)) * scale.XScale - inflateHeight;
                    top = (Location.Y - (tsHeight / 2.0f)) * scale.YScale - inflateHeight;

                    return new SKRect(left, top, left + inflateWidth + (tsWidth * scale.XScale), top + inflateWidth + (tsHeight * scale.YScale));

                case Rotation.Rotated90:
                    left = ((10000.0f - Location.Y) - (tsHeight / 2.0f)) * scale.XScale - inflateHeight;
                    top = (Location.X - (tsWidth / 2.0f)) * scale.YScale - inflateHeight;

                    return new SKRect(left, top, left + inflateWidth + (tsHeight * scale.XScale), top + inflateWidth + (tsWidth * scale.YScale));

                case Rotation.Rotated180:
                    left = ((10000.0f - Location.X) - (tsWidth / 2.0f)) * scale.XScale - inflateHeight;
                    top = ((10000.0f - Location.Y) - (tsHeight / 2.0f)) * scale.YScale - inflateHeight;

                    return new SKRect(left, top, left + inflateWidth + (tsWidth * scale.XScale), top + inflateWidth + (tsHeight * scale.YScale));

                case Rotation.Rotated270:
                    left = (Location.Y - (tsHeight / 2.0f)) * scale.XScale - inflateHeight;
                    top = ((10000.0f - Location.X) - (tsWidth / 2.0f)) * scale.YScale - inflateHeight;

                    return new SKRect(left, top, left + inflateWidth + (tsHeight * scale.XScale), top + inflateWidth + (tsWidth * scale.YScale));

            }
        }

        public override AbstractVectorElement Clone()
        {
            return new OverlayHotspot(location, size);
        }

        public override SKRect GetBounds()
        {
            // Uses location as the top-left corner, in the same way as WriteXml.
            return new SKRect(location.X, location.Y, location.X + size.Width, location.Y + size.Height);
        }
    }
}
