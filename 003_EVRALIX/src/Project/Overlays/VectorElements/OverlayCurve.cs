/*
 * Models a curve overlay that passes through a list of points. It is drawn as a cardinal spline,
 * with each segment turned into a cubic Bézier whose control points depend on the tension. While
 * it is being created, each click appends a point. A temporary trailing point follows the pointer
 * and is replaced by the next point. Editing moves one indexed point or shifts the whole list. XML
 * import takes repeated Point nodes and one Tension node. GetBounds builds the path to measure it.
 */
using System.Collections.Generic;
using SkiaSharp;
using Avalonia;
using Avalonia.Media;
using EVRALIX.Draw;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Overlays.VectorElements;

public sealed partial class OverlayCurve : AbstractVectorElement, IXmlReader {

	/// <summary>
	/// Holds unscaled coordinates in drawing order.
	/// </summary>
	private readonly List<SKPoint> points = [];
	private float tension;
	/// <summary>
	/// True while the last entry in points is a preview that the next AddPoint will replace.
	/// </summary>
	private bool lastPointTemp;

	public OverlayCurve() {
	}

	/// <summary>
	/// Copies the entries, so a clone does not share its list with the source.
	/// </summary>
	public OverlayCurve(List<SKPoint> points, float tension) {
		this.points.AddRange(points);
		this.tension = tension;
	}

	public override AbstractVectorElement Clone() {
		return new OverlayCurve(points, tension);
	}

	public override void AddVectorToPath(SKPath path) {
		AddCardinalSpline(path, points, tension);
	}

	public override void AddScaledVectorToPath(SKPath path, SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy) { }

	/// <summary>
	/// With fewer than two points nothing is added, and with exactly two a straight line is added.
	/// </summary>
	private static void AddCardinalSpline(SKPath path, List<SKPoint> pts, float tension) {
		if (pts.Count < 2) {
			return;
		}

		if (pts.Count == 2) {
			path.MoveTo(pts[0]);
			path.LineTo(pts[1]);
			return;
		}

		float s = tension;

		path.MoveTo(pts[0]);

		for (int i = 0; i < pts.Count - 1; i++) {
			// At the ends, the end point stands in for its missing neighbour. For example, with
			// p0=p1=(0,0), p2=(10,0), p3=(20,0) and tension 0.5, c1 is (1.67,0) and c2 is
			// (6.67,0). With tension 0, both control points fall on the segment's end points, so
			// every segment is straight.
			SKPoint p0 = i > 0 ? pts[i - 1] : pts[0]; // p0 (use p1 if first point)
			SKPoint p1 = pts[i];
			SKPoint p2 = pts[i + 1];
			SKPoint p3 = i + 2 < pts.Count ? pts[i + 2] : pts[pts.Count - 1]; // p3 (use p2 if last point)

			// Compute control points
			float c1x = p1.X + ((p2.X - p0.X) * s / 3.0f);
			float c1y = p1.Y + ((p2.Y - p0.Y) * s / 3.0f);
			float c2x = p2.X - ((p3.X - p1.X) * s / 3.0f);
			float c2y = p2.Y - ((p3.Y - p1.Y) * s / 3.0f);

			path.CubicTo(c1x, c1y, c2x, c2y, p2.X, p2.Y);
		}
	}

	public override string ToString() {
		return "Overlay Curve: " + points.Count + " Points, Tension = " + tension;
	}

	bool IXmlReader.Import(MlReader reader, string NodeName) {
		if (NodeName.Equals("Point")) {
			points.Add((SKPoint)reader.ReadAttributePointValue(NodeName));
		}
		else if (NodeName.Equals("Tension")) {
			tension = reader.ReadFloatNodeValue(NodeName);
		}
		else {
			return false;
		}
		return true;
	}

	public override void WriteXml(XmlWriter writer) {
		writer.WriteStartElement("Curve");

		int i = points.Count;
		for (int j = 0; j < i; ++j) {
			MlWriter.WriteAttributePointValue(writer, points[j], "Point");
		}
		// Tension is written as child element text, while the points are written as attributes.
		writer.WriteElementString("Tension", tension.ToString());

		writer.WriteEndElement();
	}

	public override void AddPoint(SKPoint point, bool IsTempPoint, Scale scale) {
		SKPoint p = new SKPoint(point.X / scale.XScale, point.Y / scale.YScale);
		if (IsCreating) {
			if (awaitingFirstPoint) {
				if (!IsTempPoint) {
					points.Add(p);
					awaitingFirstPoint = false;
					lastPointTemp = false;
				}
			}
			else {
				// Drops the previous preview before appending, so the list never holds more than
				// one preview point, and only at its end.
				if (lastPointTemp) {
					points.RemoveAt(points.Count - 1);
				}
				if (IsTempPoint) {
					lastPointTemp = true;
				}
				else {
					lastPointTemp = false;
				}
				points.Add(p);
			}
		}
		else if (IsEditing) {
			switch (EditType) {
				case EditType.Unspecified:
					SetEditTypeByPoint(point, scale);
					break;
				case EditType.PointDrag:
					// pointIndex must be a valid index into points, or this assignment throws.
					points[pointIndex] = p;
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
		SKPoint pt;
		int i = points.Count;
		// Walks the list backwards, which is fine because the drawing order of the handles does
		// not matter.
		while (--i >= 0) {
			pt = points[i];
			PaintSelectionPoint(canvas, new SKPoint(pt.X * scale.XScale + offset.X, pt.Y * scale.YScale + offset.Y));
		}
		if (paintPath) {
			PaintPath(canvas, scale, new Point((double)offset.X, (double)offset.Y));
		}
	}

	public override void Drag(float x, float y) {
		int i = points.Count;
		while (--i >= 0) {
			SKPoint p = points[i];
			p.X += x;
			p.Y += y;
			// SKPoint is a struct, so the changed copy has to be written back into the list.
			points[i] = p;
		}
		UpdateRequired = true;
	}

	public override void SetEditTypeByPoint(SKPoint p, Scale scale) {
		SetEditTypeForPointGroupByPoint([.. points], p, scale);
	}

	internal override void Scale(float xscale, float yscale) {
		int i = points.Count;
		while (--i >= 0) {
			SKPoint p = points[i];
			p.X *= xscale;
			p.Y *= yscale;
			points[i] = p;
		}
		UpdateRequired = true;
	}

	/// <summary>
	/// Scales about scalePoint, then offsets by dragx and dragy.
	/// </summary>
	internal override void GroupDragScale(SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy) {
		int i = points.Count;
		while (--i >= 0) {
			SKPoint p = points[i];
			p.X = scalePoint.X + ((p.X - scalePoint.X) * xscale) + dragx;
			p.Y = scalePoint.Y + ((p.Y - scalePoint.Y) * yscale) + dragy;
			points[i] = p;
		}
		UpdateRequired = true;
	}

	public override bool CheckForDragState(SKPoint p, Scale scale) {
		return false;
	}

	/// <summary>
	/// The bounds of the drawn spline; empty when there are fewer than two points.
	/// </summary>
	public override SKRect GetBounds() {
		// SKPath.Bounds covers the control points as well as the end points, so it can be larger
		// than the visible curve. The path is disposed once the bounds are read.
		using var path = new SKPath();
		AddVectorToPath(path);
		return path.Bounds;
	}

}
