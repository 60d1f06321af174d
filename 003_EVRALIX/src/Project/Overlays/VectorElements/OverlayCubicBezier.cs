/*
 * Models a cubic Bézier overlay with four points: a start point, two control points and an end
 * point. During creation, clicks fill the points in order, and pointIndex marks the next slot.
 * Temporary points overwrite the current slot, so the curve follows the pointer until a click
 * fixes it. Editing either moves the single point chosen by pointIndex or shifts all four points
 * together. XML loading goes through IXmlReader.Import, one child node name at a time, and
 * WriteXml writes a Bezier element with matching point names.
 */
using SkiaSharp;
using Avalonia;
using Avalonia.Media;
using EVRALIX.Draw;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Overlays.VectorElements;

public sealed class OverlayCubicBezier : AbstractVectorElement, IXmlReader {

	private SKPoint point1;
	private SKPoint point2;
	private SKPoint point3;
	private SKPoint point4;

	/// <summary>
	/// Places all four points at the origin.
	/// </summary>
	public OverlayCubicBezier() {
		Initialize();
	}

	public OverlayCubicBezier(SKPoint p1, SKPoint p2, SKPoint p3, SKPoint p4) {
		point1 = p1;
		point2 = p2;
		point3 = p3;
		point4 = p4;
	}

	public override AbstractVectorElement Clone() {
		return new OverlayCubicBezier(point1, point2, point3, point4);
	}

	public void Initialize() {
		point1 = SKPoint.Empty;
		point2 = SKPoint.Empty;
		point3 = SKPoint.Empty;
		point4 = SKPoint.Empty;
	}

	public override void AddVectorToPath(SKPath path) {
		// MoveTo starts a new contour at point1, so the curve is not joined to what the path
		// already holds.
		path.MoveTo(point1);
		path.CubicTo(point2, point3, point4);
	}

	public override void AddScaledVectorToPath(SKPath path, SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy){
	}

	public override string ToString() {
		return "Overlay Bezier: Point(" + point1.X + ", " + point1.Y + ") to Point(" + point2.X + ", " + point2.Y + ")";
	}

	/// <summary>
	/// Returns true and stores the point for Point1 to Point4. It returns false for any other name
	/// and leaves the object unchanged.
	/// </summary>
	bool IXmlReader.Import(MlReader reader, string NodeName) {
		if (NodeName.Equals("Point1")) {
			point1 = (SKPoint)reader.ReadAttributePointValue(NodeName);
		}
		else if (NodeName.Equals("Point2")) {
			point2 = (SKPoint)reader.ReadAttributePointValue(NodeName);
		}
		else if (NodeName.Equals("Point3")) {
			point3 = (SKPoint)reader.ReadAttributePointValue(NodeName);
		}
		else if (NodeName.Equals("Point4")) {
			point4 = (SKPoint)reader.ReadAttributePointValue(NodeName);
		}
		else {
			return false;
		}
		return true;
	}

	public override void WriteXml(XmlWriter writer) {
		writer.WriteStartElement("Bezier");

		MlWriter.WriteAttributePointValue(writer, point1, "Point1");
		MlWriter.WriteAttributePointValue(writer, point2, "Point2");
		MlWriter.WriteAttributePointValue(writer, point3, "Point3");
		MlWriter.WriteAttributePointValue(writer, point4, "Point4");

		writer.WriteEndElement();
	}

	/// <summary>
	/// Creation order: the first click sets point1 and makes pointIndex 1. The next clicks set
	/// point2 (1 to 2), point3 (2 to 3) and point4 (3 to 4), and the click on point4 ends editing.
	/// </summary>
	public override void AddPoint(SKPoint point, bool IsTempPoint, Scale scale) {
		SKPoint p = new(point.X / scale.XScale, point.Y / scale.YScale);

		if (IsCreating) {
			if (awaitingFirstPoint) {
				if (!IsTempPoint) {
					point1 = p;
					awaitingFirstPoint = false;
					pointIndex = 1;
				}
			}
			else {
				switch (pointIndex) {
					case 1: point2 = p; break;
					case 2: point3 = p; break;
					case 3:
						point4 = p;
						if (!IsTempPoint) {
							EndEditing();
						}
						break;
				}
				if (!IsTempPoint) {
					// Once pointIndex passes 3, no case matches, so any further points are
					// ignored.
					pointIndex++;
				}
			}
		}
		else if (IsEditing) {
			switch (EditType) {
				case EditType.Unspecified:
					SetEditTypeByPoint(point, scale);
					break;
				case EditType.PointDrag:
					// pointIndex 0 to 3 selects the point to move, and any other value moves
					// nothing.
					switch (pointIndex) {
						case 0: point1 = p; break;
						case 1: point2 = p; break;
						case 2: point3 = p; break;
						case 3: point4 = p; break;
					}
					UpdateRequired = true;
					break;
				case EditType.ElementDrag:
					// Moves by the step since the previous point; the first point only marks
					// where the drag starts.
					if (!awaitingFirstPoint) {
						Drag(p.X - editPoint.X, p.Y - editPoint.Y);
					}
					editPoint = p;
					awaitingFirstPoint = false;
					break;
			}
		}
		Invalidate();
	}

	public override void PaintSelectionPoints(SKCanvas canvas, Scale scale, SKPoint offset, bool paintPath) {
		PaintSelectionPoint(canvas, new SKPoint(point1.X * scale.XScale + offset.X, point1.Y * scale.YScale + offset.Y));
		PaintSelectionPoint(canvas, new SKPoint(point2.X * scale.XScale + offset.X, point2.Y * scale.YScale + offset.Y));
		PaintSelectionPoint(canvas, new SKPoint(point3.X * scale.XScale + offset.X, point3.Y * scale.YScale + offset.Y));
		PaintSelectionPoint(canvas, new SKPoint(point4.X * scale.XScale + offset.X, point4.Y * scale.YScale + offset.Y));
		if (paintPath) {
			PaintPath(canvas, scale, new Point((double)offset.X, (double)offset.Y));
		}
	}

	/// <summary>
	/// Shifts all four points by the same amount, so the shape is kept.
	/// </summary>
	public override void Drag(float x, float y) {
		point1.X += x;
		point1.Y += y;
		point2.X += x;
		point2.Y += y;
		point3.X += x;
		point3.Y += y;
		point4.X += x;
		point4.Y += y;
		UpdateRequired = true;
	}

	public override void SetEditTypeByPoint(SKPoint p, Scale scale) {
		// The array is a copy, so the hit test cannot change the stored points.
		SKPoint[] points = { point1, point2, point3, point4 };
		SetEditTypeForPointGroupByPoint(points, p, scale);
	}

	internal override void Scale(float xscale, float yscale) {
		// Scales about the origin and does not shift the curve.
		point1 = new SKPoint(point1.X * xscale, point1.Y * yscale);
		point2 = new SKPoint(point2.X * xscale, point2.Y * yscale);
		point3 = new SKPoint(point3.X * xscale, point3.Y * yscale);
		point4 = new SKPoint(point4.X * xscale, point4.Y * yscale);
		UpdateRequired = true;
	}

	/// <summary>
	/// Scales the points about scalePoint, then offsets them by dragx and dragy.
	/// </summary>
	internal override void GroupDragScale(SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy) {
		// For example, scalePoint (10,10), a point at (20,30), a scale of 2 and a drag of (1,0)
		// give (31,50).
		point1 = new SKPoint(scalePoint.X + ((point1.X - scalePoint.X) * xscale) + dragx, scalePoint.Y + ((point1.Y - scalePoint.Y) * yscale) + dragy);
		point2 = new SKPoint(scalePoint.X + ((point2.X - scalePoint.X) * xscale) + dragx, scalePoint.Y + ((point2.Y - scalePoint.Y) * yscale) + dragy);
		point3 = new SKPoint(scalePoint.X + ((point3.X - scalePoint.X) * xscale) + dragx, scalePoint.Y + ((point3.Y - scalePoint.Y) * yscale) + dragy);
		point4 = new SKPoint(scalePoint.X + ((point4.X - scalePoint.X) * xscale) + dragx, scalePoint.Y + ((point4.Y - scalePoint.Y) * yscale) + dragy);
		UpdateRequired = true;
	}

	public override bool CheckForDragState(SKPoint p, Scale scale) {
		return false;
	}

	public override SKRect GetBounds() {
		return SKRect.Empty;
	}

}
