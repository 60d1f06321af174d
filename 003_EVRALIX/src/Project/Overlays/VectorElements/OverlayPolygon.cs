/*
 * Builds and edits a closed polygon overlay from an ordered list of points plus a parallel list of
 * segment types. In that list, each segment type governs the span from one point to the next.
 * AddPoint takes clicks in view coordinates, divides them back into element coordinates and,
 * depending on the creating or editing mode, appends, previews, drags, inserts or removes points.
 * Close then ends creation. The path builders group consecutive equal segment types into runs and
 * emit each run as straight lines or as a cardinal spline, so the renderer and the hit test in
 * CheckForDragState share one outline. WriteXml and Import round-trip the points, types and
 * closing mode.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;
using EVRALIX.Draw;
using EVRALIX.Xml;
using SkiaSharp;
using EVRALIX.Serialization;
using System.Linq;


namespace EVRALIX.Project.Overlays.VectorElements
{
	/// <summary>
	/// Every path builder reads types[i - 1] for each point after the first, so types must hold at
	/// least PointCount - 1 entries; the editing code keeps exactly one fewer type than points.
	/// </summary>
	public sealed class OverlayPolygon : AbstractVectorElement,
	IXmlReader
	{
		/// <summary>
		/// True while the last entry in points is a rubber-band preview; the next AddPoint or Close
		/// removes that point and its type before doing anything else.
		/// </summary>
		private bool lastPointTemp = false;
		/// <summary>
		/// Static, so the setting is shared by every polygon; it chooses Line or Curve for each
		/// point appended during creation.
		/// </summary>
		public static bool AddLines { get; set; } = true;
		#region Properties
		public bool CloseByLine
		{
			get
			{
				return closeByLine;
			}
			set
			{
				// UpdateRequired is raised only on a real change, so repeated Close calls with the
				// same type do not force a rebuild.
				if (closeByLine != value)
				{
					closeByLine = value;
					UpdateRequired = true;
				}
			}
		}

		/// <summary>
		/// Returns the live list rather than a copy, so callers that add points here must keep
		/// types in step themselves.
		/// </summary>
		public List<SKPoint> Points => points;

		public void ClearPoints()
		{
			points.Clear();
			types.Clear();
		}

		public int PointCount { get { return points.Count; } }
		#endregion Properties

		/// <summary>
		/// The list of points in the polygon
		/// </summary>
		private readonly List<SKPoint> points = new List<SKPoint>();
		/// <summary>
		/// The type of each of the points. points[0] ---> types[0] ---> points[1] ----> types[1]
		/// </summary>
		private readonly List<SegmentType> types = new List<SegmentType>();

		/// <summary>
		/// Whether or not the polygon is closed with a line segment
		/// </summary>
		private bool closeByLine = true;

		public OverlayPolygon()
		{
		}
		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="polygon">the polygon to copy</param>
		public OverlayPolygon(OverlayPolygon polygon)
		{
			// Only geometry and the closing mode are carried over; creation and edit state start
			// fresh on the copy. SKPoint is a struct, so the copied list does not share points
			// with the source.
			points.Capacity = polygon.points.Count;
			points.AddRange(polygon.points);
			types.Capacity = polygon.types.Count;
			types.AddRange(polygon.types);
			closeByLine = polygon.closeByLine;
		}

		public override void AddVectorToPath(SKPath path)
		{
			// With zero or one point there is no segment to draw, and the path is left untouched.
			if (points.Count <= 1)
				return;
			int count = points.Count;

			SKPoint entry = points[0];
			path.MoveTo(entry);

			for (int i = 1; i < count; )
			{
				SegmentType type = types[i - 1];

				// idx counts how many consecutive types, starting at types[i - 1], share the same
				// value. Example: types [Line, Curve, Curve] with i = 2 gives idx = 2, so points 2
				// and 3 form one spline run.
				int idx = 1;

				while (i - 1 + idx < types.Count && types[i - 1 + idx] == type) idx++;
				int segmentPointCount = idx + 1;

				SKPoint[] segPts = new SKPoint[segmentPointCount];
				// Each run starts at the end point of the previous run, so adjacent runs join
				// without gaps.
				segPts[0] = entry;
				for (int j = 0; j < (segmentPointCount - 1); j++)
				{
					segPts[j + 1] = points[i + j];
				}


				// When the final run is a curve and the polygon closes by curve, points[0] is
				// appended so the spline bends back to the start smoothly instead of ending with a
				// straight closing edge.
				if ((i + idx) == count && count > 2 && type == SegmentType.Curve && !closeByLine)
				{
					SKPoint[] newPts = new SKPoint[segmentPointCount + 1];
					for (int j = 0; j < segmentPointCount; j++)
					{
						newPts[j] = segPts[j];
					}
					newPts[segmentPointCount] = points[0];
					segPts = newPts;
				}

				if (type == SegmentType.Line)
				{
					AddLinesToPath(path, segPts);
				}
				else
				{
					AddCardinalSpline(path, segPts, 0.5f);
				}

				// The last original point of the run, not the appended points[0], becomes the
				// start of the next run.
				entry = segPts[segmentPointCount - 1];
				i += idx;

			}
			// Two points are left as an open segment; three or more are closed back to points[0].
			if (count > 2)
			{
				path.Close();
			}
		}

		public override void AddScaledVectorToPath(SKPath path, SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
		{
			if (points.Count <= 1)
				return;
			int count = points.Count;

			// There is no initial MoveTo here; the first run's helper issues it because the path
			// is still empty.
			SKPoint entry = points[0];

			for (int i = 1; i < count;)
			{
				SegmentType type = types[i - 1];

				int idx = 1;

				while (i - 1 + idx < types.Count && types[i - 1 + idx] == type) idx++;
				int segmentPointCount = idx + 1;

				SKPoint[] segPts = new SKPoint[segmentPointCount];
				segPts[0] = entry;
				for (int j = 0; j < (segmentPointCount - 1); j++)
				{
					segPts[j + 1] = points[i + j];
				}


				if ((i + idx) == count && count > 2 && type == SegmentType.Curve && !closeByLine)
				{
					SKPoint[] newPts = new SKPoint[segmentPointCount + 1];
					for (int j = 0; j < segmentPointCount; j++)
					{
						newPts[j] = segPts[j];
					}
					newPts[segmentPointCount] = points[0];
					segPts = newPts;
				}

				SKPoint[] epts = new SKPoint[segPts.Length];
				for (int j = 0; j < epts.Length; j++)
				{
					// Each point is scaled about scalePoint and then shifted. Example:
					// scalePoint.X = 10, xscale = 2, dragx = 5 and X = 20 give 5 + 10 + 10 × 2 =
					// 35.
					epts[j] = new SKPoint(dragx + scalePoint.X + (segPts[j].X - scalePoint.X) * xscale, dragy + scalePoint.Y + (segPts[j].Y - scalePoint.Y) * yscale);
				}

				if (type == SegmentType.Line)
				{
					AddLinesToPath(path, epts);
				}
				else
				{
					AddCardinalSpline(path, epts, 0.5f);
				}

				// entry stays in unscaled coordinates because every run is transformed separately.
				entry = segPts[segmentPointCount - 1];
				i += idx;

			}
			if (count > 2)
			{
				path.Close();
			}
		}

		private static void AddLinesToPath(SKPath path, SKPoint[] pts)
		{
			if (pts.Length < 2)
			{
				return;
			}
			// An empty path needs a MoveTo. Otherwise LineTo connects from the current point,
			// which usually equals pts[0], so the result is a zero-length joint.
			if (path.PointCount == 0)
			{
				path.MoveTo(pts[0]);
			}
			else
			{
				path.LineTo(pts[0]);
			}
			for (int i = 1; i < pts.Length; i++)
			{
				path.LineTo(pts[i]);
			}
		}

		private static void AddCardinalSpline(SKPath path, SKPoint[] pts, float tension)
		{
			if (pts.Length < 2)
			{
				return;
			}
			// Two points cannot shape a curve, so a straight line is drawn.
			if (pts.Length == 2)
			{
				if (path.PointCount == 0)
				{
					path.MoveTo(pts[0]);
				}
				else
				{
					path.LineTo(pts[0]);
				}
				path.LineTo(pts[1]);
				return;
			}
			float cardinalConstant = tension;
			if (path.PointCount == 0)
			{
				path.MoveTo(pts[0]);
			}
			else
			{
				path.LineTo(pts[0]);
			}
			for (int i = 0; i < (pts.Length - 1); i++)
			{
				// Missing neighbours at either end are clamped to the end point itself, so the
				// tangent there is taken from the single adjacent point.
				SKPoint p0;
				if (i > 0)
				{
					p0 = pts[i - 1];
				}
				else
				{
					p0 = pts[0];
				}
				SKPoint p1 = pts[i];
				SKPoint p2 = pts[i + 1];
				SKPoint p3;
				if ((i + 2) < pts.Length)
				{
					p3 = pts[i + 2];
				}
				else
				{
					p3 = pts[pts.Length - 1];
				}
				// Bezier control points are p1 + (p2 − p0)·t/3 and p2 − (p3 − p1)·t/3. With t =
				// 0.5 and points (0,0), (0,0), (6,0), (12,0), the controls are (1,0) and (4,0).
				var x1 = p1.X + (p2.X - p0.X) * cardinalConstant / 3.0f;
				var y1 = p1.Y + (p2.Y - p0.Y) * cardinalConstant / 3.0f;
				var x2 = p2.X - (p3.X - p1.X) * cardinalConstant / 3.0f;
				var y2 = p2.Y - (p3.Y - p1.Y) * cardinalConstant / 3.0f;
				path.CubicTo(x1, y1, x2, y2, p2.X, p2.Y);
			}
		}

		/// <summary>
		/// The parameter shadows the field, so Points is used to reach the field. n points add n −
		/// 1 Line types, which keeps the invariant only when the polygon was empty beforehand.
		/// </summary>
		public void AddPointsAsLines(List<SKPoint> points)
		{
			Points.AddRange(points);
			foreach(var point in points)
			{
				types.Add(SegmentType.Line);
			}
			if (types.Count > 0)
			{
				types.RemoveAt(types.Count - 1);
			}
		}

		public override string ToString()
		{
			return string.Format("Polygon Element: {0} Points", points.Count);
		}

		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
			// Reading appends in document order, so the order of points and types written by
			// WriteXml is restored. Returning false lets the caller handle node names not listed
			// here.
			if (NodeName.Equals("Point"))
			{
				points.Add(reader.ReadAttributePointFValue(NodeName));
			}
			else if (NodeName.Equals("SegmentType"))
			{
				types.Add((SegmentType)Enum.Parse(typeof(SegmentType), reader.ReadTextNodeValue(NodeName) ?? ""));
			}
			else if (NodeName.Equals("CloseByLine"))
			{
				this.closeByLine =	reader.ReadBooleanNodeValue(NodeName);
			}
			else
			{
				return false;
			}

			return true;
		}

		public override void WriteXml(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("Polygon");
			int count = points.Count;
			for (int i = 0; i < count; i++)
			{
				// All points are written first, then all segment types, then the closing mode.
				MlWriter.WriteAttributePointValue(writer, points[i], "Point");
			}
			count = types.Count;
			for (int i = 0; i < count; i++)
			{
				writer.WriteElementString("SegmentType", types[i].ToString());
			}
			writer.WriteElementString("CloseByLine", closeByLine.ToString());
			writer.WriteEndElement();
		}

		/// <summary>
		/// Used in the editing procedures to determine whether a new point
		/// should be added before or after the closest existing point.
		/// </summary>
		public bool PointBefore { get; set; } = false;

		public override void AddPoint(SKPoint point, bool IsTempPoint, Scale scale)
		{
			// Incoming points are in view coordinates; dividing by the scale stores them in
			// element coordinates.
			SKPoint tempPoint = new SKPoint((point.X / scale.XScale), (point.Y / scale.YScale));
			if (IsCreating)
			{
				if (awaitingFirstPoint)
				{
					// A temporary point before the first real click is ignored, so nothing is
					// shown until the polygon is anchored.
					if (!IsTempPoint)
					{
						points.Add(tempPoint);
						awaitingFirstPoint = false;
						lastPointTemp = false;
					}
				}
				else
				{
					// The previous preview point and its type are dropped first, so a moving mouse
					// replaces one preview point instead of piling up points.
					if (lastPointTemp)
					{
						points.RemoveAt(points.Count - 1);
						types.RemoveAt(types.Count - 1);
					}
					if (IsTempPoint)
					{
						lastPointTemp = true;
					}
					else
					{
						lastPointTemp = false;
					}
					points.Add(tempPoint);

					if (AddLines)
						types.Add(SegmentType.Line);
					else
						types.Add(SegmentType.Curve);
				}
			}
			else if (IsEditing)
			{
				// PointAdd and PointRemove skip the anchor step, so their first real click acts
				// immediately.
				if (awaitingFirstPoint && EditType != EditType.PointAdd && EditType != EditType.PointRemove)
				{
					if (!IsTempPoint)
					{
						this.editPoint = tempPoint;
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
								// pointIndex is the handle chosen by SetEditTypeByPoint on the
								// first click.
								points[pointIndex] = tempPoint;
								UpdateRequired = true;
								break;
							}
						case EditType.ElementDrag:
							{
								// Move the entire element
								float moveX = tempPoint.X - editPoint.X;
								float moveY = tempPoint.Y - editPoint.Y;
								Drag(moveX, moveY);
								// Resetting the reference point makes each move incremental rather
								// than cumulative from the first click.
								editPoint = tempPoint;
								break;
							}
						case EditType.PointAdd:
							{
								if (IsTempPoint)
								{
									break;
								}

								int index = FindClosedPoint(tempPoint);
								if (PointBefore)
								{
									// Adding before point 0 appends the new point after the last
									// point, the neighbour of point 0 across the closing edge, and
									// copies the last segment type.
									if (index == 0)
									{
										points.Add(tempPoint);
										types.Add(types[types.Count - 1]);
									}
									else
									{
										points.Insert(index, tempPoint);
										// Example: points [A, B, C], types [t0, t1], nearest point
										// B (index 1). The result is [A, N, B, C] with types [t0,
										// t0, t1], which keeps one type per gap.
										types.Insert(index - 1, types[index - 1]);
									}
								}
								else
								{
									if (index == points.Count - 1)
									{
										points.Add(tempPoint);
										types.Add(types[types.Count - 1]);
									}
									else
									{
										points.Insert(index + 1, tempPoint);
										types.Insert(index, types[index]);
									}
								}
								// Resetting the edit type makes each add or remove a single-click
								// action.
								EditType = EditType.Unspecified;
								UpdateRequired = true;
								break;
							}
						case EditType.PointRemove:
							{
								if (IsTempPoint)
								{
									break;
								}

								int index = FindClosedPoint(tempPoint);

								// Removing a point also removes the type of the segment leading
								// into it, or the first segment for point 0. Example: removing B
								// from [A, B, C] turns [t0, t1] into [t1].
								points.RemoveAt(index);
								if (index == 0)
								{
									types.RemoveAt(0);
								}
								else
								{
									types.RemoveAt(index - 1);
								}
								UpdateRequired = true;
								EditType = EditType.Unspecified;
								break;
							}
					}
				}
			}
			Invalidate();
		}

		/// <summary>
		/// Returns the index of the closest point in <see cref="points"/>
		/// </summary>
		/// <param name="point">the point to be tested</param>
		/// <returns>the closest point index</returns>
		private int FindClosedPoint(SKPoint point)
		{
			// The scan runs from last to first with a strict < test, so ties resolve to the higher
			// index. An empty list returns -1.
			float maxDist = float.MaxValue;
			float dist;
			int index = -1;
			SKPoint temp;
			int count = points.Count;
			while (--count >= 0)
			{
				temp = points[count];
				dist = Distance(point.X, temp.X, point.Y, temp.Y);
				if (dist < maxDist)
				{
					maxDist = dist;
					index = count;
				}
			}
			return index;
		}

		/// <summary>
		/// Return the distance between two points in the form (<paramref name="x1"/>, <paramref name="y1"/>) and (<paramref name="x2"/>, <paramref name="y2"/>)
		/// </summary>
		/// <param name="x1">The x-value of first point</param>
		/// <param name="x2">The x-value of the sceond point</param>
		/// <param name="y1">The y-value of the first point</param>
		/// <param name="y2">The y-value of the second point</param>
		/// <returns></returns>
		public static float Distance(float x1, float x2, float y1, float y2)
		{
			double tempX = Math.Abs(x2 - x1);
			double tempY = Math.Abs(y2 - y1);
			return ((float)Math.Sqrt(tempX * tempX + tempY * tempY));
		}

		public override void PaintSelectionPoints(SKCanvas canvas, Scale scale, SKPoint offset, bool paintPath)
		{
			SKPoint point;
			int count = points.Count;
			while (--count >= 0)
			{
				point = points[count];
				// Handles are drawn in view coordinates: each point is scaled and then offset.
				AbstractVectorElement.PaintSelectionPoint(canvas, new SKPoint((point.X * scale.XScale) + offset.X, (point.Y * scale.YScale) + offset.Y));
			}
			if (paintPath)
				PaintPath(canvas, scale, new Point(offset.X, offset.Y));
		}

		public override void Drag(float x, float y)
		{
			SKPoint point;
			int count = points.Count;
			while (--count >= 0)
			{
				point = points[count];
				// The offset is applied in element coordinates.
				points[count] = new SKPoint(point.X + x, point.Y + y);
			}
			UpdateRequired = true;
		}

		internal override void Scale(float xscale, float yscale)
		{
			SKPoint point;
			int count = points.Count;
			while (--count >= 0)
			{
				point = points[count];
				// Scales about the origin (0,0), not about the shape.
				points[count] = new SKPoint(point.X * xscale, point.Y * yscale);
			}
			UpdateRequired = true;
		}

		internal override void GroupDragScale(SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
		{
			for (int i = 0; i < points.Count; i++)
			{
				// Uses the same scale-about-scalePoint-then-drag mapping as AddScaledVectorToPath,
				// but stores the result.
				points[i] = new SKPoint(dragx + scalePoint.X + (points[i].X - scalePoint.X) * xscale, dragy + scalePoint.Y + (points[i].Y - scalePoint.Y) * yscale);
			}
			UpdateRequired = true;
		}

		public override void SetEditTypeByPoint(SKPoint p, Scale scale)
		{
			base.SetEditTypeForPointGroupByPoint(points.ToArray(), p, scale);
		}

		public override bool CheckForDragState(SKPoint p, Scale scale)
		{
			using (SKPath path = new SKPath())
			{
				// The outline is built in element coordinates and scaled to view, because p
				// arrives in view coordinates.
				AddVectorToPath(path);
				SKMatrix scaleMatrix = SKMatrix.CreateScale(scale.XScale, scale.YScale);
				path.Transform(scaleMatrix);
				if (path.Contains(p.X, p.Y))
				{
					editPoint = new SKPoint(p.X / scale.XScale, p.Y / scale.YScale);
					// On a hit, the next AddPoint goes straight to drag deltas measured from this
					// editPoint.
					awaitingFirstPoint = false;
					EditType = EditType.ElementDrag;
				}
				else
				{
					EditType = EditType.Unspecified;
				}
			}
			return EditType == EditType.ElementDrag;
		}

		public void Close(SegmentType type)
		{
			// See if we should delete the last point
			if (lastPointTemp)
			{
				// Removes the trailing preview. With more than one point, the preview's type sits
				// at index − 1.
				if (points.Count > 1) // 1 point can't be deleted
				{
					int index = PointCount - 1;
					points.RemoveAt(index);
					types.RemoveAt(index - 1);
				}
				else if (points.Count == 1)
				{
					points.RemoveAt(0);
				}
				lastPointTemp = false;
			}

			// With fewer than two points, or when the last point repeats the first, editing does
			// not end and creation continues.
			if (points.Count < 2 || points[0].Equals(points[points.Count - 1]))
			{
				//Only one point. No point in creating a polygon.
				return;
			}

			// Set whether or not we close by line or curve
			if (type == SegmentType.Line)
			{
				// A curve close makes the path builders fold points[0] into the final spline run.
				CloseByLine = true;
			}
			else
			{
				CloseByLine = false;
			}
			// No more work
			EndEditing();
		}

		public override AbstractVectorElement Clone()
		{
			return new OverlayPolygon(this);
		}

		//*****************************************************************************************
		/// <summary>
		/// Returns a SKRect with left being minimum x, top being lowest y, 
		/// width being horizontal length and height being vertical length
		/// </summary>
		/// <returns></returns>
		public override SKRect GetBounds()
		{
			float top = float.MaxValue;
			float bottom = float.MinValue;
			float left = float.MaxValue;
			float right = float.MinValue;

			foreach (var point in points)
			{
				if (point.X < left)
					left = point.X;
				if (point.X > right)
					right = point.X;

				if (point.Y < top)
					top = point.Y;
				if (point.Y > bottom)
					bottom = point.Y;
			}
			// Untouched sentinels mean the list was empty, which yields an empty rectangle.
			// Example: points (1,5) and (4,2) give left 1, top 2, width 3, height 3.
			if (left == float.MaxValue || right == float.MinValue || top == float.MaxValue || bottom == float.MinValue)
				return SKRect.Empty;
			return SKRect.Create(left, top, (right - left), (bottom - top));
		}
		//*****************************************************************************************

	}
}
