/*
 * Models a leader line from an overlay message box to one or more target points, draws it with
 * SkiaSharp and moves it to and from XML. Paint transforms the stored points through
 * OverlayMessageReference.GetRotatedPoint and adds a start point on the message box's centre line.
 * It then draws straight segments or chained cubic curves and finishes with the shape chosen by
 * EndShape. The end-point helpers pull the last stroke back to the edge of an outline square or
 * circle. LeaderEndShape values are stored by their StringValue text, which ToXmlString writes and
 * ParseString reads back.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Draw;
using EVRALIX.Project.Layout;
using EVRALIX.Xml;
using SkiaSharp;
using Avalonia;
using System.Xml;
using EVRALIX.Enums;

namespace EVRALIX.Project.Overlays
{
	public static class LeaderEndShapeExtensions
	{
		/// <summary>
		/// Looks up the enum field of the same name by reflection and returns its StringValue text;
		/// a value with no named field or no attribute gives an empty string.
		/// </summary>
		public static string ToXmlString(this LeaderEndShape val)
		{ 
			var field = val.GetType().GetField(val.ToString());
			if (field == null) return string.Empty;
			var attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false); 
			return attributes.Length > 0 ? attributes[0].StringValue : string.Empty; 
		}
	} 

	public class LeaderEndShapeClass
	{
		/// <summary>
		/// Linear, case-sensitive match against each member's StringValue text; unknown or empty
		/// text falls back to None.
		/// </summary>
		public static LeaderEndShape ParseString(string val)
		{
			foreach (LeaderEndShape item in Enum.GetValues(typeof(LeaderEndShape)))
			{
				if(item.ToXmlString().Equals(val)) return item;
			}
			return LeaderEndShape.None;
		}
	}

	public enum LeaderEndShape
	{
		[StringValue("None")]None,
		[StringValue("Arrow")]Arrow,
		[StringValue("FilledCircle")]FilledCircle,
		[StringValue ("OutlineCircle")]OutlineCircle,
		[StringValue("FilledSquare")]FilledSquare,
		[StringValue("OutlineSquare")]OutlineSquare,
		[StringValue("LineArrow")]LineArrow
	}

	public sealed class LeaderLine : IXmlReader
	{
		public LeaderEndShape StartShape { get; set; }
		public LeaderEndShape EndShape { get; set; }
		public bool IsBezier { get; set; }
		public List<SKPoint> Points { get; set; } = [];
		public SKColor Color { get; set; } = SKColors.Black;

		public LeaderLine()
		{
		}

		/// <summary>
		/// A new leader starts with one target point, a filled circle end and blue colour.
		/// </summary>
		public LeaderLine(SKPoint leaderpoint)
		{
			Points.Add(leaderpoint);
			EndShape = LeaderEndShape.FilledCircle;
			Color = SKColors.Blue;
		}

		/// <summary>
		/// Points must hold at least one entry, because the last one fixes where the line leaves
		/// the message box. Every stored point is transformed with the given rotation, scale and
		/// offset before drawing.
		/// </summary>
		public void Paint(SKCanvas canvas, SKSize measuredSize, SKPoint messageLocation, SKPoint viewTopLeft, Rotation rotation, Scale scale, SKPoint offset)
		{
			var ptCount = Points.Count;
			var points = new List<SKPoint>(ptCount+1); //Allow for adding an extra point at the end
			var lastpt = ToSKPoint(OverlayMessageReference.GetRotatedPoint(Points[^1], rotation, scale, new Point(offset.X, offset.Y), SKPoint.Empty));
			SKPoint startpt;
			// The start sits on the box's horizontal centre line, its X clamped between left +
			// height/2 and right - height/2; for a box at X 100, width 200, height 20, a target at
			// X 50 starts at 110, one at 400 starts at 290 and one at 150 starts at 150.
			var yloc = messageLocation.Y + measuredSize.Height/2f;
			if (lastpt.X < messageLocation.X + measuredSize.Height/2f)
			{
				startpt = new SKPoint(messageLocation.X + measuredSize.Height / 2f, yloc);
			}
			else if (lastpt.X > messageLocation.X + measuredSize.Width - measuredSize.Height / 2f)
			{
				startpt = new SKPoint(messageLocation.X + measuredSize.Width - measuredSize.Height / 2f, yloc);
			}
			else
			{
				startpt = new SKPoint(lastpt.X, yloc);
			}
			points.Add(startpt);
			for (var i = 0; i < ptCount; i++) 
				points.Add(ToSKPoint(OverlayMessageReference.GetRotatedPoint(Points[i], rotation, scale, new Point(offset.X, offset.Y), SKPoint.Empty)));

			var p = new SKPaint
			{
				Style = SKPaintStyle.Stroke,
				Color = Color,
				StrokeWidth = 2,
				IsAntialias = true
			};
			try
			{
				ptCount = points.Count;
				// The start point plus at least one target are needed before anything is drawn.
				if (ptCount > 1)
				{
					// iStart and iEnd walk consecutive pairs; in curve mode iControl is the
					// curve's end, one past iEnd. The loop stops once iEnd or iControl passes the
					// last point, so with four points the curves run 0 to 2 via 1, then 1 to 3 via
					// 2.
					var iStart = 0;
					var iEnd = 1;
					var iControl = 2;
					do
					{
						// With only the start and one target a curve has no end point, so a
						// straight line is drawn even when IsBezier is set.
						if (!IsBezier || ptCount == 2)
						{
							var pt1 = points[iStart];
							SKPoint pt2;
							// Only the final segment is shortened, so the stroke stops at the edge
							// of an outline square or circle instead of crossing its interior.
							if (iEnd == ptCount - 1 && EndShape == LeaderEndShape.OutlineSquare)
							{
								var pt0 = points[iEnd];
								pt2 = OpenSquareEndPoint(pt1, pt0);
							}
							else if (iEnd == ptCount - 1 && EndShape == LeaderEndShape.OutlineCircle)
							{
								var pt0 = points[iEnd];
								pt2 = OpenCircleEndPoint(pt1, pt0);
							}
							else
							{
								pt2 = points[iEnd];
							}

							canvas.DrawLine(pt1, pt2, p);
						}
						else
						{
							var c2 = points[iEnd];
							SKPoint e;
							if (iControl == ptCount - 1 && EndShape == LeaderEndShape.OutlineSquare)
							{
								var pt0 = points[iControl];
								e = OpenSquareEndPoint(c2, pt0);
							}
							else
							{
								e = points[iControl];
							}

							var path = new SKPath();
							try
							{
								path.MoveTo(points[iStart]);
								// Both control points sit on the middle point, so the curve bends
								// towards it without passing through it.
								path.CubicTo(c2, c2, e);
								canvas.DrawPath(path, p);
								iControl += 1;
							}
							finally
							{
								path?.Dispose();
							}
						}

						iStart += 1;
						iEnd += 1;
					} while ((iEnd < ptCount) && (iControl < ptCount));
					// The end shape is drawn at the last point, oriented from the point before it.
					PaintEndShape(canvas, EndShape, points[ptCount - 1], points[ptCount - 2], scale.XScale);
				}
			}
			finally
			{
				p?.Dispose();
			}
		}

		private static double AngleBetween(SKPoint p1, SKPoint p2)
		{
			// Direction from p1 to p2 in degrees, from -180 to 180, in canvas coordinates where Y
			// grows downward.
			return Math.Atan2(p2.Y - p1.Y, p2.X - p1.X) * 180 / Math.PI;
		}

		private static SKPoint ToSKPoint(Point p)
		{
			return new SKPoint((float)p.X, (float)p.Y);
		}

		private static SKPoint OpenSquareEndPoint(SKPoint p1, SKPoint org)
		{
			SKPoint p2;
			// 180 minus the p1-to-org angle is the direction from org back towards p1, measured
			// anticlockwise with Y pointing up, then normalised into 0 to 360.
			var angle = AngleBetween(p1, org);
			angle = 180 - angle;
			while (angle > 360)
				angle -= 360;
			while (angle < 0)
				angle += 360;
			var anglerads = angle/180 * Math.PI;
			// Returns where that direction leaves a 6 by 6 square centred on org: at 30 degrees it
			// exits the right side at X + 3, about 1.73 above org (3 times tan 30); Y offsets are
			// subtracted for upward directions because canvas Y grows downward.
			switch (angle)
			{
				case 0:
					p2 = new SKPoint(org.X + 3f, org.Y);
					break;
				case < 180:
				{
					if (angle <= 45) // 0-45 degress
					{
						var tan = (float)Math.Tan(anglerads);
						p2 = new SKPoint(org.X + 3f, org.Y - 3f * tan);
					}
					else if (angle < 90) // 45-90 degrees
					{
						var tan = (float)Math.Tan(Math.PI / 2 - anglerads);
						p2 = new SKPoint(org.X + 3f * tan, org.Y - 3f);
					}
					else if (angle == 90) // 90 degrees exactly
					{
						p2 = new SKPoint(org.X, org.Y - 3f);
					}
					else if (angle <= 135) // 90-135 degrees
					{
						var tan = (float)Math.Tan(anglerads - Math.PI / 2);
						p2 = new SKPoint(org.X - 3f * tan, org.Y - 3f);
					}
					else // 135-180 degrees
					{
						var tan = (float)Math.Tan(Math.PI - anglerads);
						p2 = new SKPoint(org.X - 3f, org.Y - 3f * tan);
					}

					break;
				}
				case 180:
					p2 = new SKPoint(org.X - 3f, org.Y);
					break;
				default:
				{
					// For the lower half the angle is shifted back by 180 degrees so the same
					// tangent formulas apply with the signs flipped.
					anglerads -= Math.PI;
					if (angle <= 225) // 180 to 225
					{
						var tan = (float)Math.Tan(anglerads);
						p2 = new SKPoint(org.X - 3f, org.Y + 3f * tan);
					}
					else if (angle < 270) // 225-270
					{
						var tan = (float)Math.Tan(Math.PI / 2 - anglerads);
						p2 = new SKPoint(org.X - 3f * tan, org.Y + 3f);
					}
					else if (angle == 270)
					{
						p2 = new SKPoint(org.X, org.Y + 3f);
					}
					else if (angle <= 325) // 270-325 degrees
					{
						var tan = (float)Math.Tan(anglerads - Math.PI / 2);
						p2 = new SKPoint(org.X + 3f * tan, org.Y + 3f);
					}
					else // 325-360 degrees
					{
						var tan = (float)Math.Tan(Math.PI - anglerads);
						p2 = new SKPoint(org.X + 3f, org.Y + 3f * tan);
					}

					break;
				}
			}
			return p2;
		}

		private static SKPoint OpenCircleEndPoint(SKPoint p1, SKPoint org)
		{
			SKPoint p2;
			var angle = AngleBetween(p1, org);
			angle = 180 - angle;
			while (angle > 360)
				angle -= 360;
			while (angle < 0)
				angle += 360;
			var anglerads = angle/180 * Math.PI;
			// Returns the point at radius 3 from org in that direction, matching the 6 by 6
			// outline circle; at 60 degrees that is X + 1.5 and about 2.6 above org.
			switch (angle)
			{
				case 0:
					p2 = new SKPoint(org.X + 3f, org.Y);
					break;
				case < 180:
				{
					if (angle < 90) // 0-90 degress
					{
						var arcx = 3f * (float)Math.Cos(anglerads);
						var arcy = 3f * (float)Math.Sin(anglerads);
						p2 = new SKPoint(org.X + arcx, org.Y - arcy);
					}
					else if (angle == 90)
					{
						p2 = new SKPoint(org.X, org.Y - 3f);
					}
					else
					{
						anglerads -= Math.PI/2;
						var arcx = 3f * (float)Math.Sin(anglerads);
						var arcy = 3f * (float)Math.Cos(anglerads);
						p2 = new SKPoint(org.X - arcx, org.Y - arcy);
					}
					break;
				}
				case 180:
					p2 = new SKPoint(org.X - 3f, org.Y);
					break;
				default:
				{
					anglerads -= Math.PI;
					if (angle < 270) // 180 to 270
					{
						var arcx = 3f * (float)Math.Cos(anglerads);
						var arcy = 3f * (float)Math.Sin(anglerads);
						p2 = new SKPoint(org.X - arcx, org.Y + arcy);
					}
					else if (angle == 270)
					{
						p2 = new SKPoint(org.X, org.Y + 3f);
					}
					else
					{
						anglerads -= Math.PI/2;
						var arcx = 3f * (float)Math.Sin(anglerads);
						var arcy = 3f * (float)Math.Cos(anglerads);
						p2 = new SKPoint(org.X + arcx, org.Y + arcy);
					}

					break;
				}
			}
			return p2;
		}

		/// <summary>
		/// point1 is where the shape sits and point2 the previous point that sets its direction.
		/// </summary>
		public void PaintEndShape(SKCanvas canvas, LeaderEndShape shape, SKPoint point1, SKPoint point2, float zoom)
		{
			switch (shape)
			{
				case LeaderEndShape.None:
					break;
				case LeaderEndShape.Arrow:
					PaintArrow(canvas, point1, point2, zoom);
					break;
				case LeaderEndShape.FilledCircle:
					PaintCircleSquare(canvas, point1, zoom, true, true);
					break;
				case LeaderEndShape.OutlineCircle:
					PaintOpenCircle(canvas, point1);
					break;
				case LeaderEndShape.FilledSquare:
					PaintCircleSquare(canvas, point1, zoom, true, false);
					break;
				case LeaderEndShape.OutlineSquare:
					PaintCircleSquare(canvas, point1, zoom, false, false);
					break;
				case LeaderEndShape.LineArrow:
					PaintLineArrow(canvas, point1, point2, zoom);
					break;
			}
		}

		public void PaintArrow(SKCanvas canvas, SKPoint Location, SKPoint Direction, float Zoom)
		{
			// Rotating the canvas about the tip makes +X point back along the line, so the
			// triangle has its tip at Location and its 8-unit base 5 units behind it.
			var angle = (float)AngleBetween(Location, Direction);
			canvas.Save();
			canvas.RotateDegrees(angle, Location.X, Location.Y);

			using (var path = new SKPath())
			{
				path.MoveTo(Location.X, Location.Y);
				path.LineTo(Location.X + 5f, Location.Y + 4f);
				path.LineTo(Location.X + 5f, Location.Y - 4f);
				path.Close();
				// The triangle is filled, then stroked at 1 unit in the same colour; Restore
				// undoes the rotation set above.
				using var p = new SKPaint { Style = SKPaintStyle.Fill, Color = Color, IsAntialias = true };
				{
					canvas.DrawPath(path, p);
					using var p1 = new SKPaint()
					{
						Style = SKPaintStyle.Stroke, Color = Color, StrokeWidth = 1, IsAntialias = true
					};
					canvas.DrawPath(path, p1);
					canvas.Restore();
				}
			}
		}

		public void PaintLineArrow(SKCanvas canvas, SKPoint Location, SKPoint Direction, float Zoom)
		{
			var angle = (float)AngleBetween(Location, Direction);
			canvas.Save();
			canvas.RotateDegrees(angle, Location.X, Location.Y);

			// Same rotation as PaintArrow, but the two sides are stroked as an open chevron at 2
			// units.
			using var path = new SKPath();
			path.MoveTo(Location.X + 5f, Location.Y + 4f);
			path.LineTo(Location.X, Location.Y);
			path.LineTo(Location.X + 5f, Location.Y - 4f);
			using var p1 = new SKPaint
			{
				Style = SKPaintStyle.Stroke, Color = Color, StrokeWidth = 2, IsAntialias = true
			};
			canvas.DrawPath(path, p1);
			canvas.Restore();
		}

		public void PaintCircleSquare(SKCanvas canvas, SKPoint Location, float Zoom, bool IsFilled, bool IsEllipse)
		{
			// A 6 by 6 box centred on Location; its half-size of 3 matches the offsets used by the
			// end-point helpers.
			var r = SKRect.Create(Location.X - 3f, Location.Y - 3f, 6f, 6f);
			if (IsFilled)
			{
				using var p = new SKPaint { Style = SKPaintStyle.Fill, Color = Color, IsAntialias = true };
				{
					if (IsEllipse)
						canvas.DrawOval(r, p);
					else
						canvas.DrawRect(r, p);
				}
			}

			// The 1-unit outline is drawn in every case, on top of the fill when there is one.
			using var p1 = new SKPaint()
			{
				Style = SKPaintStyle.Stroke,
				Color = Color,
				StrokeWidth = 1,
				IsAntialias = true
			};
			if (IsEllipse)
				canvas.DrawOval(r, p1);
			else
				canvas.DrawRect(r, p1);
		}

		private void PaintOpenCircle(SKCanvas canvas, SKPoint Location)
		{
			var r = SKRect.Create(Location.X - 3f, Location.Y - 3f, 6f, 6f);
			using var p1 = new SKPaint()
			{
				Style = SKPaintStyle.Stroke, Color = Color, StrokeWidth = 1, IsAntialias = true
			};
			canvas.DrawOval(r, p1);
		}

		public override string ToString()
		{
			return $"Leader Line: {Points.Count} Points";
		}

		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
			// Child nodes are matched by name; points are appended in document order, which
			// becomes drawing order, and returning false leaves unknown nodes to the caller.
			if (NodeName.Equals("Point"))
			{
				Points.Add(reader.ReadAttributePointFValue(NodeName));
			}
			else if (NodeName.Equals("StartShape"))
			{
				StartShape = LeaderEndShapeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
			}
			else if (NodeName.Equals("EndShape"))
			{
				EndShape = LeaderEndShapeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
			}
			else if (NodeName.Equals("Color"))
			{
				Color = ParseData.ReadSKColorNodeValue(reader, NodeName);
			}
			else if (NodeName.Equals("IsBezier"))
			{
				IsBezier = reader.ReadBooleanNodeValue(NodeName);
			}
			else
			{
				return false;
			}

			return true;
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("LeaderLine");
			var ptCount = Points.Count;
			for (var i = 0; i < ptCount; i++)
			{
				// One Point element per point, in list order, before the shape, colour and Bezier
				// elements.
				writer.WriteAttributePointFValue("Point", Points[i]);
			}

			writer.WriteElementString("StartShape", StartShape.ToXmlString());
			writer.WriteElementString("EndShape", EndShape.ToXmlString());
			// The packed 32-bit colour is written as a signed int, so colours with a high alpha
			// byte come out negative: opaque black 0xFF000000 is written as -16777216.
			writer.WriteElementString("Color", ((int)(uint)Color).ToString());
			// bool.ToString writes True or False.
			writer.WriteElementString("IsBezier", IsBezier.ToString());
			writer.WriteEndElement();
		}

		/// <summary>
		/// The copy gets its own list holding the same point values, so changing either line's
		/// Points leaves the other unaffected.
		/// </summary>
		public LeaderLine Clone()
		{
			var l = new LeaderLine
			{
				Color = Color,
				EndShape = EndShape,
				IsBezier = IsBezier,
				Points = {Capacity = Points.Capacity}
			};
			l.Points.AddRange(Points);
			l.StartShape = StartShape;
			return l;
		}
	}
}
