/*
 * Holds a rectangle overlay as one SKRect in element coordinates. Creation takes two clicks: the
 * first stores a corner and each later point spans the rectangle from it, with temporary points
 * giving a live preview. Editing takes an anchor from the first real click and then resizes by
 * corner or edge against that anchor, or drags the whole rectangle, according to EditType. Group
 * scaling mirrors negative widths and heights back to positive extents. The shape is written to
 * XML and, with a leading version number, to the binary project stream.
 */
using System;
using EVRALIX.Draw;
using EVRALIX.Xml;
using System.IO;
using Avalonia;
using EVRALIX.Serialization;
using System.Xml;
using SkiaSharp;

namespace EVRALIX.Project.Overlays.VectorElements
{
	public sealed class OverlayRectangle : AbstractVectorElement, IDSISerializer
	{
		private SKRect rectangle;

		public SKRect Rectangle
		{
			get
			{
				return rectangle;
			}
			set
			{
				// Only a changed value raises UpdateRequired.
				if (rectangle != value)
				{
					rectangle = value;
					UpdateRequired = true;
				}
			}
		}

		/// <summary>
		/// Written ahead of the rectangle in the binary stream; Read consumes it and does not use
		/// it.
		/// </summary>
		private static readonly short FILEVER = 100;

		public OverlayRectangle()
		{
			rectangle = SKRect.Empty;
		}

		public OverlayRectangle(SKRect rectangle)
		{
			this.rectangle = rectangle;
		}

		public OverlayRectangle(float x, float y, float width, float height)
		{
			this.rectangle = SKRect.Create(x, y, width, height);
		}

		public OverlayRectangle(int x, int y, int width, int height)
		{
			this.rectangle = SKRect.Create(x, y, width, height);
		}

		public OverlayRectangle(MlReader reader, String EndNode)
		{
			// The rectangle comes from attributes of the current node, and the reader is then
			// moved past the end element so the caller resumes after it.
			this.rectangle = reader.ReadAttributeRectangleFValue(EndNode);
			// Read to the end of this node.
			reader.ReadToEndElement(EndNode);
		}

		public override void WriteXml(XmlWriter writer)
		{
			MlWriter.WriteAttributeRectangleValue(writer, rectangle, "Rectangle");
		}

		public override void AddVectorToPath(SKPath path)
		{
			path.AddRect(rectangle);
		}

		public override void AddScaledVectorToPath(SKPath path, SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
		{
			// Same mapping as GroupDragScale, applied to a temporary rectangle so the stored one
			// stays unchanged while previewing.
			float newleft = (dragx + scalePoint.X + (rectangle.Left - scalePoint.X) * xscale);
			float newtop = (dragy + scalePoint.Y + (rectangle.Top - scalePoint.Y) * yscale);

			float newwidth = (rectangle.Width * xscale);
			// A negative scale flips the rectangle; the width is made positive and the left edge
			// is moved back. Example: left 10, width 20, scalePoint.X 0, xscale −1 gives left −30,
			// width 20, which mirrors 10..30.
			if ((newwidth < 0) && (xscale < 0))
			{
				newwidth = -newwidth;
				newleft = newleft - newwidth;
			}
			float newheight = (rectangle.Height * yscale);
			if ((newheight < 0) && (yscale < 0))
			{
				newheight = -newheight;
				newtop = newtop - newheight;
			}

			path.AddRect(SKRect.Create(newleft, newtop, newwidth, newheight));
		}

		public override string ToString()
		{
			return string.Format("Rectangle Element: ({0:0}, {1:0}, {2:0}, {3:0})", rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
		}

		public override void AddPoint(SKPoint point, bool IsTempPoint, Scale scale)
		{
			SKPoint temppoint = new SKPoint((point.X / scale.XScale), (point.Y / scale.YScale));
			if (IsCreating)
			{
				if (awaitingFirstPoint)
				{
					// Temporary points are ignored until the first real click fixes the starting
					// corner.
					if (!IsTempPoint)
					{
						editPoint = temppoint;
						awaitingFirstPoint = false;
					}
				}
				else
				{
					// Temporary points update the preview rectangle; only a real point ends
					// creation.
					Rectangle = RectangleExtensions.FloatFromDiagonal(editPoint, temppoint);
					//Temp point indicates we only need to get here
					//and then show a temporary rectangle
					if (!IsTempPoint)
					{
						EndEditing();
					}
				}
			}
			else if (IsEditing)
			{
				if (awaitingFirstPoint)
				{
					if (!IsTempPoint)
					{
						// The anchor is the fixed reference that all later corner and edge moves
						// in this edit use.
						this.editPoint = GetEditAnchorForRectangle(rectangle, temppoint);
						awaitingFirstPoint = false;
					}
				}
				else
				{
					switch (EditType)
					{
						case EditType.TopLeft:
							MoveTopLeftPoint(temppoint);
							break;
						case EditType.TopRight:
							MoveTopRightPoint(temppoint);
							break;
						case EditType.BottomLeft:
							MoveBottomLeftPoint(temppoint);
							break;
						case EditType.BottomRight:
							MoveBottomRightPoint(temppoint);
							break;
						case EditType.Top:
							MoveY1(temppoint.Y);
							break;
						case EditType.Left:
							MoveX1(temppoint.X);
							break;
						case EditType.Bottom:
							MoveY2(temppoint.Y);
							break;
						case EditType.Right:
							MoveX2(temppoint.X);
							break;
						case EditType.ElementDrag:
							{
								// Move the entire rectangle
								float moveX = temppoint.X - editPoint.X;
								float moveY = temppoint.Y - editPoint.Y;
								Drag(moveX, moveY);
								editPoint = temppoint;
								break;
							}
					}
				}
			}
			Invalidate();
		}

		/// <summary>
		/// All corner moves use the anchor set at the first editing click, the corner opposite
		/// the grabbed one, as the fixed corner.
		/// </summary>
		public void MoveTopLeftPoint(SKPoint point)
		{
			// All four corner moves are identical: the rectangle spans from the dragged point to
			// the stored anchor.
			Rectangle = RectangleExtensions.FloatFromDiagonal(point, new SKPoint(this.editPoint.X, this.editPoint.Y));
		}

		public void MoveTopRightPoint(SKPoint point)
		{
			Rectangle = RectangleExtensions.FloatFromDiagonal(point, new SKPoint(this.editPoint.X, this.editPoint.Y));
		}

		public void MoveBottomLeftPoint(SKPoint point)
		{
			Rectangle = RectangleExtensions.FloatFromDiagonal(point, new SKPoint(this.editPoint.X, this.editPoint.Y));
		}

		public void MoveBottomRightPoint(SKPoint point)
		{
			Rectangle = RectangleExtensions.FloatFromDiagonal(point, new SKPoint(this.editPoint.X, this.editPoint.Y));
		}

		public void MoveX1(float x1)
		{
			// The anchor's X is held fixed and the current Top and Bottom are kept, so only the
			// horizontal extent changes. MoveX2 behaves the same way.
			Rectangle = RectangleExtensions.FloatFromDiagonal(new SKPoint(x1, rectangle.Top), new SKPoint(this.editPoint.X, rectangle.Bottom));
		}

		public void MoveX2(float x2)
		{
			Rectangle = RectangleExtensions.FloatFromDiagonal(new SKPoint(x2, rectangle.Top), new SKPoint(this.editPoint.X, rectangle.Bottom));
		}

		public void MoveY1(float y1)
		{
			// The anchor's Y is held fixed and the current Left and Right are kept, so only the
			// vertical extent changes.
			Rectangle = RectangleExtensions.FloatFromDiagonal(new SKPoint(rectangle.Left, y1), new SKPoint(rectangle.Right, this.editPoint.Y));
		}

		public void MoveY2(float y2)
		{
			Rectangle = RectangleExtensions.FloatFromDiagonal(new SKPoint(rectangle.Left, y2), new SKPoint(rectangle.Right, this.editPoint.Y));
		}

		public override void Drag(float x, float y)
		{
			// Offset works on the field directly, bypassing the setter, so the update flag is
			// raised by hand.
			rectangle.Offset(x, y);
			UpdateRequired = true;
		}

		public override void PaintSelectionPoints(SKCanvas canvas, Scale scale, SKPoint offset, bool paintPath)
		{
			// Scaled to view coordinates, then offset. Handles go at the four corners, clockwise
			// from top-left.
			SKRect scaledRectangle = SKRect.Create(rectangle.Left * scale.XScale, rectangle.Top * scale.YScale,
				rectangle.Width * scale.XScale, rectangle.Height * scale.YScale);
			PaintSelectionPoint(canvas, new SKPoint(scaledRectangle.Left + offset.X, scaledRectangle.Top + offset.Y));
			PaintSelectionPoint(canvas, new SKPoint(scaledRectangle.Right + offset.X, scaledRectangle.Top + offset.Y));
			PaintSelectionPoint(canvas, new SKPoint(scaledRectangle.Right + offset.X, scaledRectangle.Bottom + offset.Y));
			PaintSelectionPoint(canvas, new SKPoint(scaledRectangle.Left + offset.X, scaledRectangle.Bottom + offset.Y));
			if (paintPath)
				PaintPath(canvas, scale, new Point(offset.X, offset.Y));
		}

		public override void SetEditTypeByPoint(SKPoint p, Scale scale)
		{
			base.SetEditTypeForRectangleByPoint(this.rectangle, p, scale);
		}

		public override bool CheckForDragState(SKPoint p, Scale scale)
		{
			return CheckDragStateForRectangleByPoint(this.rectangle, p, scale);
		}

		//#####################################################################################
		// EVRALIX Serializer Implementation

		public void Read(ProjectReader reader)
		{
			// The version is read to keep the stream aligned and is not checked.
			short version = reader.ReadInt16();
			rectangle = reader.ReadRectangle();
		}

		public int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			writer.Write(rectangle);
			return (18);
		}
		//#####################################################################################

		internal override void Scale(float xscale, float yscale)
		{
			// Scales about the origin, and unlike GroupDragScale it does not turn negative sizes
			// back into positive ones.
			rectangle = SKRect.Create(rectangle.Left * xscale, rectangle.Top * yscale, rectangle.Width * xscale, rectangle.Height * yscale);
			UpdateRequired = true;
		}

		internal override void GroupDragScale(SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
		{
			float newleft = (dragx + scalePoint.X + (rectangle.Left - scalePoint.X) * xscale);
			float newtop = (dragy + scalePoint.Y + (rectangle.Top - scalePoint.Y) * yscale);

			float newwidth = (rectangle.Width * xscale);
			if ((newwidth < 0) && (xscale < 0))
			{
				newwidth = -newwidth;
				newleft = newleft - newwidth;
			}
			float newheight = (rectangle.Height * yscale);
			if ((newheight < 0) && (yscale < 0))
			{
				newheight = -newheight;
				newtop = newtop - newheight;
			}
			rectangle = SKRect.Create(newleft, newtop, newwidth, newheight);
			UpdateRequired = true;
		}

		public override AbstractVectorElement Clone()
		{
			// Only the rectangle is carried over; edit state starts fresh.
			return new OverlayRectangle(rectangle);
		}

		//*****************************************************************************************
		/// <summary>
		/// Returns a SKRect with left being minimum x, top being lowest y, 
		/// width being horizontal length and height being vertical length
		/// </summary>
		/// <returns></returns>
		public override SKRect GetBounds()
		{
			// Returned as stored, with no normalisation.
			return rectangle;
		}
		//*****************************************************************************************
	}
}
