/*
 * Models an arc overlay as a bounding rectangle plus a start angle and a sweep angle, and adds
 * that arc to an SKPath for drawing. While it is being created, two points set opposite corners of
 * the rectangle. While it is being edited, a corner, an edge or the whole element can be dragged.
 * AddPoint divides each incoming point by the view scale, so the stored coordinates do not depend
 * on the zoom. The element is saved as XML attributes in the invariant culture and in a binary
 * layout: a version short, then the rectangle, then both angles. Setting Rectangle raises
 * UpdateRequired only on a real change. Drag and the scale methods write the field directly and
 * raise the flag themselves.
 */
using System;
using System.Data.Common;
using System.Globalization;
using SkiaSharp;
using Avalonia;
using Avalonia.Media;
using EVRALIX.Draw;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Overlays.VectorElements;

public sealed partial class OverlayArc : AbstractVectorElement, IDSISerializer {

	/// <summary>
	/// This is the oval that the arc is cut from. Its corners are also the selection handles and
	/// the drag targets.
	/// </summary>
	private SKRect rectangle;
	private float startAngle; /* In degrees float.*/
	private float sweepAngle;/* In degrees float.*/

	public SKRect Rectangle {
		get {
			return rectangle;
		}
		set {
			// Assigning an equal rectangle leaves UpdateRequired alone, so a pointer move that
			// does not change the shape does not force a rebuild.
			if (rectangle != value) {
				rectangle = value;
				UpdateRequired = true;
			}
		}
	}


	public override AbstractVectorElement Clone() {
		return new OverlayArc(rectangle, startAngle, sweepAngle);
	}

	public OverlayArc(SKRect rectangle, float startAngle, float sweepAngle) {
		this.rectangle = rectangle;
		this.startAngle = startAngle;
		this.sweepAngle = sweepAngle;
	}

	/// <summary>
	/// Reads forward until the element named EndNode and takes its six attributes. If a read
	/// throws, the values already read are kept and the rest stay 0.
	/// </summary>
	public OverlayArc(MlReader reader, string EndNode) {
		float x = 0, y = 0, width = 0, height = 0;
		startAngle = 0;
		sweepAngle = 0;

		do {
			if (reader.IsStartElement()) {
				if (reader.LocalName == EndNode) {
					try {
						x = ReadFloat(reader, "X");
						y = ReadFloat(reader, "Y");
						width = ReadFloat(reader, "Width");
						height = ReadFloat(reader, "Height");
						startAngle = ReadFloat(reader, "StartAngle");
						sweepAngle = ReadFloat(reader, "SweepAngle");
					}
					catch (Exception) { }
				}
			}
			// A self-closing element ends the loop on its own start node, so the reader is not
			// moved past it.
			if (
				(reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement) &&
				reader.LocalName.Equals(EndNode)) {
				break;
			}
			_ = reader.Read();
		} while (!reader.EOF);

		// Any missing attribute gives 0, so an element with no attributes gives an empty rectangle
		// at the origin.
		rectangle = SKRect.Create(x, y, width, height);
	}

	/// <summary>
	/// WriteXml writes in the invariant culture; files saved before that hold the saving machine's
	/// culture, so the current culture is tried first, then the invariant one.
	/// </summary>
	private static float ReadFloat(MlReader reader, string name) {
		string text = reader.GetAttribute(name);
		// When both parses fail, including when the attribute is absent and text is null, the
		// result is 0. For example, "2.5" fails under a comma-decimal culture but is then parsed
		// by the invariant pass.
		return float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out float value) || float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
	}

	public override void WriteXml(XmlWriter writer) {
		writer.WriteStartElement("Arc");
		writer.WriteAttributeString("X", rectangle.Left.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("Y", rectangle.Top.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("Width", rectangle.Width.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("Height", rectangle.Height.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("StartAngle", startAngle.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("SweepAngle", sweepAngle.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
	}

	public override void AddVectorToPath(SKPath path) {
		// With forceMoveTo false, if the path already has a current point, a line joins that point
		// to the start of the arc.
		path.ArcTo(rectangle, startAngle, sweepAngle, false);
	}

	/// <summary>
	/// Scales the rectangle's top-left about scalePoint. For example, scalePoint (10,10), Left 20
	/// and xscale 2 give left 10+(20-10)*2 = 30, then dragx and dragy are added.
	/// </summary>
	public override void AddScaledVectorToPath(SKPath path, SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy) {
		float left = dragx + scalePoint.X + ((rectangle.Left - scalePoint.X) * xscale);
		float top = dragy + scalePoint.Y + ((rectangle.Top - scalePoint.Y) * yscale);
		// A negative scale leaves a negative width or height here. GroupDragScale instead flips
		// such sizes into positive ones.
		float width = rectangle.Width * xscale;
		float height = rectangle.Height * yscale;
		path.ArcTo(SKRect.Create(left, top, width, height), startAngle, sweepAngle, false);
	}

	public override string ToString() {
		return "Overlay:" + rectangle.ToString();
	}

	/// <summary>
	/// While creating, the first non-temporary point anchors one corner, and temporary points
	/// before that are ignored. Each later point, temporary or not, redraws the rectangle from that
	/// anchor, and a non-temporary one finishes creation.
	/// </summary>
	public override void AddPoint(SKPoint point, bool IsTempPoint, Scale scale) {
		SKPoint p = new() {
			X = point.X / scale.XScale,
			Y = point.Y / scale.YScale
		};

		if (IsCreating) {
			if (awaitingFirstPoint) {
				if (!IsTempPoint) {
					editPoint = p;
					awaitingFirstPoint = false;
				}
			}
			else {
				Rectangle = RectangleExtensions.FloatFromDiagonal(editPoint, p);
				if (!IsTempPoint) {
					EndEditing();
				}
			}
		}
		else if (IsEditing) {
			switch (EditType) {
				case EditType.Unspecified:
					// This passes the raw point together with the scale, not the unscaled p, so
					// that the hit test can choose a handle in screen terms.
					SetEditTypeByPoint(point, scale); break;
				case EditType.TopLeft:
					MoveTopLeftPoint(p); break;
				case EditType.TopRight:
					MoveTopRightPoint(p); break;
				case EditType.BottomLeft:
					MoveBottomLeftPoint(p); break;
				case EditType.BottomRight:
					MoveBottomRightPoint(p); break;
				case EditType.Top:
					MoveY1(p.Y); break;
				case EditType.Left:
					MoveX1(p.X); break;
				case EditType.Bottom:
					MoveY2(p.Y); break;
				case EditType.Right:
					MoveX2(p.X); break;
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
		// Runs on every call, whatever the mode, so each preview point is repainted.
		Invalidate();
	}

	/// <summary>
	/// Each corner move pairs the new point with the opposite corner, which stays fixed. The edge
	/// moves below pair a shifted corner with its far corner in the same way.
	/// </summary>
	public void MoveTopLeftPoint(SKPoint point) {
		Rectangle = RectangleExtensions.FloatFromDiagonal(point, new SKPoint(rectangle.Right, rectangle.Bottom));
	}

	public void MoveTopRightPoint(SKPoint point) {
		Rectangle = RectangleExtensions.FloatFromDiagonal(point, new SKPoint(rectangle.Left, rectangle.Bottom));
	}

	public void MoveBottomLeftPoint(SKPoint point) {
		Rectangle = RectangleExtensions.FloatFromDiagonal(point, new SKPoint(rectangle.Right, rectangle.Top));
	}

	public void MoveBottomRightPoint(SKPoint point) {
		Rectangle = RectangleExtensions.FloatFromDiagonal(point, new SKPoint(rectangle.Left, rectangle.Top));
	}

	public void MoveX1(float x1) {
		Rectangle = RectangleExtensions.FloatFromDiagonal(new SKPoint(x1, rectangle.Top), new SKPoint(rectangle.Right, rectangle.Bottom));
	}

	public void MoveX2(float x2) {
		Rectangle = RectangleExtensions.FloatFromDiagonal(new SKPoint(x2, rectangle.Top), new SKPoint(rectangle.Left, rectangle.Bottom));
	}

	public void MoveY1(float y1) {
		Rectangle = RectangleExtensions.FloatFromDiagonal(new SKPoint(rectangle.Left, y1), new SKPoint(rectangle.Right, rectangle.Bottom));
	}

	public void MoveY2(float y2) {
		Rectangle = RectangleExtensions.FloatFromDiagonal(new SKPoint(rectangle.Left, y2), new SKPoint(rectangle.Right, rectangle.Top));
	}


	/// <summary>
	/// Offsets the field directly, which skips the Rectangle setter, so the flag is set here.
	/// </summary>
	public override void Drag(float x, float y) {
		rectangle.Offset(x, y);
		UpdateRequired = true;
	}

	public override void PaintSelectionPoints(SKCanvas canvas, Scale scale, SKPoint offset, bool paintPath) {
		// The handles sit on the four corners in canvas coordinates: scaled, then shifted by
		// offset.
		SKRect rect = SKRect.Create(rectangle.Left * scale.XScale, rectangle.Top * scale.YScale, rectangle.Width * scale.XScale, rectangle.Height * scale.YScale);

		PaintSelectionPoint(canvas, new SKPoint(rect.Left + offset.X, rect.Top + offset.Y));
		PaintSelectionPoint(canvas, new SKPoint(rect.Right + offset.X, rect.Top + offset.Y));
		PaintSelectionPoint(canvas, new SKPoint(rect.Right + offset.X, rect.Bottom + offset.Y));
		PaintSelectionPoint(canvas, new SKPoint(rect.Left + offset.X, rect.Bottom + offset.Y));
		if (paintPath) {
			PaintPath(canvas, scale, new Point((double)offset.X, (double)offset.Y));
		}
	}

	public override void SetEditTypeByPoint(SKPoint p, Scale scale) {
		SetEditTypeForRectangleByPoint(rectangle, p, scale);
	}

	/// <summary>
	/// Scales about the origin. For example, Left 10 with Width 20 and xscale 2 gives Left 20 and
	/// Width 40.
	/// </summary>
	internal override void Scale(float xscale, float yscale) {
		rectangle = SKRect.Create(rectangle.Left * xscale, rectangle.Top * yscale, rectangle.Width * xscale, rectangle.Height * yscale);
		UpdateRequired = true;
	}

	/// <summary>
	/// With scalePoint.X 0, Left 10, Width 20 and xscale -1, left becomes -10 and width -20. That
	/// width is then flipped to 20 and left moves to -30, giving the mirrored span from -30 to -10.
	/// </summary>
	internal override void GroupDragScale(SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy) {
		float left = dragx + scalePoint.X + ((rectangle.Left - scalePoint.X) * xscale);
		float top = dragy + scalePoint.Y + ((rectangle.Top - scalePoint.Y) * yscale);
		float width = rectangle.Width * xscale;
		// Both the size and the scale must be negative. A negative width under a positive scale
		// stays as it is.
		if (width < 0 && xscale < 0) {
			width = -width;
			left -= width;
		}
		float height = rectangle.Height * yscale;
		if (height < 0 && yscale < 0) {
			height = -height;
			top -= height;
		}
		rectangle = SKRect.Create(left, top, width, height);
		UpdateRequired = true;
	}

	public override bool CheckForDragState(SKPoint p, Scale scale) {
		return false;
	}

	public override SKRect GetBounds() {
		return rectangle;
	}

	/// <summary>
	/// Written first by Write. Read consumes it without checking it.
	/// </summary>
	static readonly short FILEVER = 100;

	public void Read(ProjectReader reader) {
		reader.ReadInt16(); // file version
		rectangle = reader.ReadRectangle();
		startAngle = reader.ReadSingle();
		sweepAngle = reader.ReadSingle();
	}

	/// <summary>
	/// The field order here must match the order in Read, and the returned count assumes this exact
	/// layout.
	/// </summary>
	public int Write(ProjectWriter writer) {
		writer.Write(FILEVER);
		writer.Write(rectangle);
		writer.Write(startAngle);
		writer.Write(sweepAngle);
		// 2-byte version, four floats of rectangle, two angle floats.
		return 26;
	}

}
