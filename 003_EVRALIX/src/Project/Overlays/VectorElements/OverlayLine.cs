/*
 * Keeps a line overlay as two endpoints in element coordinates and draws it as one MoveTo/LineTo
 * segment. AddPoint builds the line from a first committed click and a second point that follows
 * the pointer. While editing, AddPoint picks an edit type, moves one endpoint chosen by
 * pointIndex, or shifts both endpoints by drag steps. Endpoints come in through IXmlReader.Import
 * and go out as Point1 and Point2 inside a Line element. Binary Read and Write both throw
 * NotSupportedException, and CheckForDragState always returns false.
 */
using Avalonia;
using EVRALIX.Draw;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using System;
using System.Xml;

namespace EVRALIX.Project.Overlays.VectorElements
{
    public sealed class OverlayLine : AbstractVectorElement, IDSISerializer, IXmlReader
    {
        /// <summary>
        /// Where creation starts; pointIndex 0 in a point drag moves this endpoint.
        /// </summary>
        private SKPoint point1;
        private SKPoint point2;

        public OverlayLine()
        {
            Initialize();
        }

        /// <summary>
        /// Sets both endpoints to SKPoint.Empty, the origin.
        /// </summary>
        public void Initialize()
        {
            point1 = SKPoint.Empty;
            point2 = SKPoint.Empty;
        }

        public OverlayLine(SKPoint p1, SKPoint p2)
        {
            point1 = p1;
            point2 = p2;
        }

        public override void AddVectorToPath(SKPath path)
        {
            // MoveTo starts a new contour, so the segment does not join anything already in the
            // path.
            path.MoveTo(point1);
            path.LineTo(point2);
        }



        public override void AddScaledVectorToPath(SKPath path, SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
        {
        }

        public override string ToString()
        {
            return string.Format("Line Element: Point({0}, {1}) to Point({2}, {3}", point1.X, point1.Y, point2.X, point2.Y);
        }

        #region IXmlReader Members

        /// <summary>
        /// Returns true only for Point1 or Point2 nodes. Any other name returns false, leaving that
        /// node for the caller.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Point1"))
            {
                point1 = reader.ReadAttributePointValue(NodeName);
            }
            else
            if (NodeName.Equals("Point2"))
            {
                point2 = reader.ReadAttributePointValue(NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes an XML representation of the current drawing.
        /// </summary>
        /// <param name="writer">The XmlTextWriter to use to generate the XML.</param>
        public override void WriteXml(XmlWriter writer)
        {
            // Both points are written as attributes of one Line element, under the same names
            // Import looks for.
            writer.WriteStartElement("Line");

            MlWriter.WriteAttributePointValue(writer, point1, "Point1");
            MlWriter.WriteAttributePointValue(writer, point2, "Point2");

            writer.WriteEndElement();
        }

        #endregion IXmlReader Members


        public override void AddPoint(SKPoint point, bool IsTempPoint, Scale scale)
        {
            // Converts view pixels to element units, as in the other vector elements.
            var spoint = new SKPoint(point.X / scale.XScale, point.Y / scale.YScale);

            if (IsCreating)
            {
                // The first committed point fixes point1, and temporary points before it are
                // ignored.
                if (awaitingFirstPoint)
                {
                    if (!IsTempPoint)
                    {
                        point1 = spoint;
                        awaitingFirstPoint = false;
                    }
                }
                else
                {
                    // Every later point, temporary or not, moves point2 so the line follows the
                    // pointer. A committed point ends editing.
                    point2 = spoint;
                    if (!IsTempPoint)
                    {
                        EndEditing();
                    }
                }
            }
            else
            if (IsEditing)
            {
                switch (EditType)
                {
                    case EditType.Unspecified:
                        {
                            // Keeps picking an edit type from the raw view point on each call
                            // until one is chosen.
                            SetEditTypeByPoint(point, scale);
                        }
                        break;

                    case EditType.PointDrag:
                        {
                            // pointIndex 0 moves point1 and any other index moves point2, in
                            // the order SetEditTypeByPoint passes them to
                            // SetEditTypeForPointGroupByPoint.
                            if (pointIndex == 0)
                            {
                                point1 = spoint;
                            }
                            else
                            {
                                point2 = spoint;
                            }
                            UpdateRequired = true;
                        }
                        break;

                    case EditType.ElementDrag:
                        {
                            // Moves by the step since the previous point; the first point only
                            // marks where the drag starts.
                            if (!awaitingFirstPoint)
                            {
                                Drag(spoint.X - editPoint.X, spoint.Y - editPoint.Y);
                            }
                            editPoint = spoint;
                            awaitingFirstPoint = false;
                        }
                        break;
                }
            }
            Invalidate();
        }

        public override void Drag(float x, float y)
        {
            // Both endpoints move by the same amount, so the line keeps its length and direction.
            point1 = new SKPoint(point1.X + x, point1.Y + y);
            point2 = new SKPoint(point2.X + x, point2.Y + y);
            UpdateRequired = true;
        }

        public override void PaintSelectionPoints(SKCanvas canvas, Scale scale, SKPoint offset, bool paintPath)
        {
            // One handle per endpoint, converted to view pixels and shifted by offset.
            PaintSelectionPoint(canvas, new SKPoint(point1.X * scale.XScale + offset.X, point1.Y * scale.YScale + offset.Y));
            PaintSelectionPoint(canvas, new SKPoint(point2.X * scale.XScale + offset.X, point2.Y * scale.YScale + offset.Y));

            if (paintPath)
            {
                PaintPath(canvas, scale, new Point(offset.X, offset.Y));
            }
        }

        public override void SetEditTypeByPoint(SKPoint p, Scale scale)
        {
            // The order point1 then point2 sets which pointIndex the point drag in AddPoint moves.
            var points = new SKPoint[2] { point1, point2 };

            SetEditTypeForPointGroupByPoint(points, p, scale);
        }

        public void Read(ProjectReader reader)
        {
            throw new NotSupportedException();
        }

        public int Write(ProjectWriter writer)
        {
            throw new NotSupportedException();
        }

        internal override void Scale(float xscale, float yscale)
        {
            // Scales both endpoints about the origin; e.g. (10, 20) with factors 2 and 3 becomes
            // (20, 60).
            point1 = new SKPoint(point1.X * xscale, point1.Y * yscale);
            point2 = new SKPoint(point2.X * xscale, point2.Y * yscale);
            UpdateRequired = true;
        }

        internal override void GroupDragScale(SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
        {
            // Each endpoint is scaled about scalePoint and then dragged. A negative factor swaps
            // them with no sign correction, since a segment has no width or height to keep
            // positive.
            point1 = new SKPoint((dragx + scalePoint.X + (point1.X - scalePoint.X) * xscale),
                    (dragy + scalePoint.Y + (point1.Y - scalePoint.Y) * yscale) );
            point2 = new SKPoint((dragx + scalePoint.X + (point2.X - scalePoint.X) * xscale),
                    (dragy + scalePoint.Y + (point2.Y - scalePoint.Y) * yscale)  );
            UpdateRequired = true;
        }

        public override bool CheckForDragState(SKPoint p, Scale scale)
        {
            return false;

        }

        public override AbstractVectorElement Clone()
        {
            return new OverlayLine(point1, point2);
        }

        public override SKRect GetBounds()
        {
            // Min and Max give a well-formed rectangle whichever way the line points; e.g. (30, 5)
            // to (10, 25) gives (10, 5, 30, 25).
            return new SKRect(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y), Math.Max(point1.X, point2.X), Math.Max(point1.Y, point2.Y));
        }
    }
}
