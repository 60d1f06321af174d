/*
 * Keeps an ellipse overlay as the bounding rectangle of its oval, in element coordinates, and
 * draws it by adding that oval to an SKPath. Mouse input reaches AddPoint, which first divides it
 * by the view scale. While creating, AddPoint builds the rectangle from two diagonal corners.
 * While editing, it reshapes the rectangle against a fixed anchor held in editPoint, or moves it
 * by drag steps. Each change sets UpdateRequired, through the Rectangle setter or directly, and
 * AddPoint ends with Invalidate. The rectangle is saved as an XML attribute and in a binary form
 * that starts with a short version.
 */
using Avalonia;
using EVRALIX.Draw;
using EVRALIX.Project.Layout;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using System.IO;
using System.Xml;

namespace EVRALIX.Project.Overlays.VectorElements
{
    public sealed class OverlayEllipse : AbstractVectorElement, IDSISerializer
    {
        /// <summary>
        /// Written first by Write; Read reads a version back but takes the same path whatever its
        /// value.
        /// </summary>
        private static readonly short FILEVER = 100;
        private SKRect rectangle;
        /// <summary>
        /// The setter raises UpdateRequired only when the value actually differs, so assigning the
        /// current rectangle again triggers no update.
        /// </summary>
        public SKRect Rectangle
        {
            get { return rectangle; }
            set
            {
                if (rectangle != value)
                {
                    rectangle = value;
                    UpdateRequired = true;
                }
            }
        }

        #region constructor

        public OverlayEllipse()
        {
            // Starts as SKRect.Empty, with all edges zero, until creation points fill it in.
            rectangle = SKRect.Empty;
        }

        public OverlayEllipse(SKRect rectangle)
        {
            this.rectangle = rectangle;
        }

        public OverlayEllipse(float x, float y, float width, float height)
        {
            rectangle = SKRect.Create(x, y, width, height);
        }

        public OverlayEllipse(int x, int y, int width, int height)
        {
            // The int arguments widen to float, so this overload builds the same rectangle as the
            // float one.
            rectangle = SKRect.Create(x, y, width, height);
        }

        #endregion

        #region XML
        /// <summary>
        /// Takes the rectangle from the attributes of the node named EndNode, then moves the reader
        /// on to that element's end before returning.
        /// </summary>
        public OverlayEllipse(MlReader reader, string EndNode)
        {
            rectangle = reader.ReadAttributeRectangleFValue(EndNode);

            reader.ReadToEndElement(EndNode);
        }

        public override void WriteXml(XmlWriter writer)
        {
            MlWriter.WriteAttributeRectangleValue(writer, rectangle, "Ellipse");
        }
        #endregion XML

        public override void AddVectorToPath(SKPath path)
        {
            path.AddOval(rectangle);
        }

        /// <summary>
        /// Scales the top-left corner about scalePoint and then adds the drag, while width and
        /// height are only scaled; e.g. Left 10, scalePoint.X 0, xscale 2, dragx 5 gives x = 5 + 0
        /// + 20 = 25. A negative scale is passed through here as a negative width or height.
        /// </summary>
        public override void AddScaledVectorToPath(SKPath path, SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
        {
            float x = dragx + scalePoint.X + (rectangle.Left - scalePoint.X) * xscale;
            float y = dragy + scalePoint.Y + (rectangle.Top - scalePoint.Y) * yscale;
            float width = rectangle.Width * xscale;
            float height = rectangle.Height * yscale;

            path.AddOval(SKRect.Create(x, y, width, height));
        }

        public override string ToString()
        {
            return string.Format("Ellipse Element: ({0:0}, {1:0}, {2:0}, {3:0})", rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
        }

        public override void AddPoint(SKPoint point, bool IsTempPoint, Scale scale)
        {
            // Converts view pixels to element units: at XScale 2 and YScale 2, a point at (200,
            // 100) becomes (100, 50).
            var spoint = new SKPoint(point.X / scale.XScale, point.Y / scale.YScale);
            if (IsCreating)
            {
                // Creation takes two steps. The first committed point is stored as one corner, and
                // temporary points before it are ignored.
                if (awaitingFirstPoint)
                {
                    if (!IsTempPoint)
                    {
                        editPoint = spoint;
                        awaitingFirstPoint = false;
                    }
                }
                else
                {
                    // Temporary points keep reshaping a preview rectangle from the stored corner
                    // to the pointer. The next committed point fixes that rectangle and ends
                    // editing.
                    Rectangle = RectangleExtensions.FloatFromDiagonal(editPoint, spoint);

                    if (!IsTempPoint)
                    {
                        EndEditing();
                    }
                }
            }
            else
            if (IsEditing)
            {
                // When editing, the first committed point sets the fixed reference: the corner
                // opposite the chosen handle, or the point itself for a drag.
                if (awaitingFirstPoint)
                {
                    if (!IsTempPoint)
                    {
                        editPoint = GetEditAnchorForRectangle(rectangle, spoint);
                        awaitingFirstPoint = false;
                    }
                }
                else
                {
                    // Once the anchor is set, each further point reshapes or moves the rectangle
                    // according to the handle chosen before editing began.
                    switch (EditType)
                    {
                        case EditType.TopLeft:
                            {
                                MoveTopLeftPoint(spoint);
                            }
                            break;

                        case EditType.TopRight:
                            {
                                MoveTopRightPoint(spoint);
                            }
                            break;

                        case EditType.BottomLeft:

                            {
                                MoveBottomLeftPoint(spoint);
                            }
                            break;

                        case EditType.BottomRight:
                            {
                                MoveBottomRightPoint(spoint);
                            }
                            break;

                        case EditType.Top:
                            {
                                MoveY1(spoint.Y);
                            }
                            break;

                        case EditType.Left:
                            {
                                MoveX1(spoint.X);
                            }
                            break;

                        case EditType.Bottom:
                            {
                                MoveY2(spoint.Y);
                            }
                            break;

                        case EditType.Right:
                            {
                                MoveX2(spoint.X);
                            }
                            break;

                        case EditType.ElementDrag:

                            // Moves by the step since the previous point, then stores the current
                            // point so the next step is measured from here; e.g. a previous point
                            // of (10, 10) and a current one of (13, 8) move the ellipse by (3,
                            // -2).
                            float xdrag = (spoint.X - editPoint.X);
                            float ydrag = (spoint.Y - editPoint.Y);

                            Drag(xdrag, ydrag);

                            editPoint = spoint;

                            break;
                    }
                }
            }

            // Runs for every call, including temporary points that changed nothing.
            Invalidate();
        }

        /// <summary>
        /// Rebuilds the rectangle with the dragged point and the anchor in editPoint as opposite
        /// corners. The four corner methods share this formula, so which corner moves depends only
        /// on the anchor chosen when editing began.
        /// </summary>
        public void MoveTopLeftPoint(SKPoint point)
        {
            Rectangle = RectangleExtensions.FloatFromDiagonal(point, new SKPoint(editPoint.X, editPoint.Y));
        }

        public void MoveTopRightPoint(SKPoint point)
        {
            Rectangle = RectangleExtensions.FloatFromDiagonal(point, new SKPoint(editPoint.X, editPoint.Y));
        }

        public void MoveBottomLeftPoint(SKPoint point)
        {
            Rectangle = RectangleExtensions.FloatFromDiagonal(point, new SKPoint(editPoint.X, editPoint.Y));
        }

        public void MoveBottomRightPoint(SKPoint point)
        {
            Rectangle = RectangleExtensions.FloatFromDiagonal(point, new SKPoint(editPoint.X, editPoint.Y));
        }

        /// <summary>
        /// Edge moves keep the other axis from the current rectangle: here the horizontal extent
        /// runs from x1 to the anchor's X, while Top and Bottom stay as they are. MoveX2 uses the
        /// same formula.
        /// </summary>
        public void MoveX1(float x1)
        {
            Rectangle = RectangleExtensions.FloatFromDiagonal(new SKPoint(x1, rectangle.Top), new SKPoint(editPoint.X, rectangle.Bottom));
        }

        public void MoveX2(float x2)
        {
            Rectangle = RectangleExtensions.FloatFromDiagonal(new SKPoint(x2, rectangle.Top), new SKPoint(editPoint.X, rectangle.Bottom));
        }

        /// <summary>
        /// The vertical counterpart: the rectangle spans from y1 to the anchor's Y, while Left and
        /// Right stay. MoveY2 uses the same formula.
        /// </summary>
        public void MoveY1(float y1)
        {
            Rectangle = RectangleExtensions.FloatFromDiagonal(new SKPoint(rectangle.Left, y1), new SKPoint(rectangle.Right, editPoint.Y));
        }

        public void MoveY2(float y2)
        {
            Rectangle = RectangleExtensions.FloatFromDiagonal(new SKPoint(rectangle.Left, y2), new SKPoint(rectangle.Right, editPoint.Y));
        }

        public override void Drag(float x, float y)
        {
            // Offset changes the field in place without going through the setter, so
            // UpdateRequired has to be set here.
            rectangle.Offset(x, y);
            UpdateRequired = true;
        }

        public override void PaintSelectionPoints(SKCanvas canvas, Scale scale, SKPoint offset, bool paintPath)
        {
            // Converts the rectangle to view pixels. The four handles are then painted at its
            // corners, shifted by offset, in the order top-left, top-right, bottom-right,
            // bottom-left.
            var srect = SKRect.Create(rectangle.Left * scale.XScale, rectangle.Top * scale.YScale, rectangle.Width * scale.XScale, rectangle.Height * scale.YScale);

            PaintSelectionPoint(canvas, new SKPoint(srect.Left + offset.X, srect.Top + offset.Y));
            PaintSelectionPoint(canvas, new SKPoint(srect.Right + offset.X, srect.Top + offset.Y));
            PaintSelectionPoint(canvas, new SKPoint(srect.Right + offset.X, srect.Bottom + offset.Y));
            PaintSelectionPoint(canvas, new SKPoint(srect.Left + offset.X, srect.Bottom + offset.Y));

            if (paintPath)
            {
                PaintPath(canvas, scale, new Point(offset.X, offset.Y));
            }
        }

        public override void SetEditTypeByPoint(SKPoint p, Scale scale)
        {
            SetEditTypeForRectangleByPoint(rectangle, p, scale);
        }

        public override bool CheckForDragState(SKPoint p, Scale scale)
        {
            return CheckDragStateForRectangleByPoint(rectangle, p, scale);
        }

        public void Read(ProjectReader reader)
        {
            // The version is read so the reader moves past it; the rectangle that follows is read
            // the same way for any version.
            var version = reader.ReadInt16();
            rectangle = reader.ReadRectangle();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(rectangle);
            // Returns a fixed 18 whatever the writer emitted; 2 of those bytes are the short
            // FILEVER.
            return 18;
        }

        internal override void Scale(float xscale, float yscale)
        {
            // Scales about the origin, so position and size both change; e.g. (10, 20, 30×40) with
            // xscale 2 and yscale 0.5 becomes (20, 10, 60×20).
            rectangle = SKRect.Create(rectangle.Left * xscale, rectangle.Top * yscale, rectangle.Width * xscale, rectangle.Height * yscale);
            UpdateRequired = true;
        }

        internal override void GroupDragScale(SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
        {
            // Same transform as AddScaledVectorToPath, but here the result is stored in the
            // rectangle.
            var x = dragx + scalePoint.X + (rectangle.Left - scalePoint.X) * xscale;
            var y = dragy + scalePoint.Y + (rectangle.Top - scalePoint.Y) * yscale;
            var width = rectangle.Width * xscale;
            // A negative scale mirrors the rectangle, so the width is made positive again and x is
            // moved left by it. For example, Left 10, width 20, scalePoint.X 0 and xscale -1 give
            // x -10 and width -20. That becomes x -30 with width 20, the mirror image of 10..30.
            if (width < 0 && xscale < 0)
            {
                width = -width;
                x -= width;
            }
            var height = rectangle.Height * yscale;
            if (height < 0 && yscale < 0)
            {
                height = -height;
                y -= height;
            }

            rectangle = SKRect.Create(x, y, width, height);
            UpdateRequired = true;
        }

        public override AbstractVectorElement Clone()
        {
            // SKRect is a struct, so the clone holds its own copy of the rectangle and is not
            // affected by later edits to this one.
            return new OverlayEllipse(rectangle);
        }

        public override SKRect GetBounds()
        {
            // The stored rectangle already is the oval's bounding box.
            return rectangle;
        }
    }
}
