/*
 * Wraps the bounds of an AssociationGroup in an editable rectangle so the whole group can be moved
 * and resized as one. SetEditTypeByPoint snapshots the rectangle into OriginalScalingRectangle and
 * picks the handle and fixed anchor. Each AddPoint divides the pointer by the view scale, builds a
 * new rectangle against that anchor, and derives scale factors and a shift relative to the
 * snapshot. Temporary points send them to TempDragScale as a preview, and final points to
 * DragScale, after which the frame is reset to the group's bounds.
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
  /// <summary>
  /// Represents a rectangle drawn in <see cref="EVRALIX.Draw.CustomControl"/>
  /// </summary>
  public sealed class GroupScalingRectangle : AbstractVectorElement, IDSISerializer
  {
      

    /// <summary>
    /// The Rectangle setter raises UpdateRequired on change; ScaleGroup and SetScaleGroup assign
    /// this field directly and do not.
    /// </summary>
    private SKRect rectangle = SKRect.Empty;
    public SKRect Rectangle
    {
      get
      {
        return rectangle;
      }
      set
      {
        if (rectangle != value)
        {
          rectangle = value;
          UpdateRequired = true;
        }
      }
    }

    public AssociationGroup? Group { get; set; }
    /// <summary>
    /// Drag needs both Group and Layout; without either it moves only the rectangle.
    /// </summary>
    public ImageViewLayout Layout { get; set; }



		public GroupScalingRectangle()
		{
			rectangle = SKRect.Empty;
		}
		public GroupScalingRectangle(AssociationGroup group, ImageViewLayout layout)
    {
      Group = group;
      rectangle = Group.GetBounds();
      this.Layout = layout;
    }

		/// <summary>
		/// Beyond the base reset, snapshots the rectangle as the reference for later scale factors.
		/// </summary>
		public override void BeginEditing()
		{
			EditType = EditType.Unspecified;
			awaitingFirstPoint = true;
			addingTempPoints = false;
			EditingState = EditingState.Editing;
      OriginalScalingRectangle = Rectangle;
			Invalidate();
		}

		/// <summary>
		/// Reads the rectangle from an attribute, then advances the reader past the closing EndNode
		/// element.
		/// </summary>
		public GroupScalingRectangle(MlReader reader, string EndNode)
    {
      rectangle = reader.ReadAttributeRectangleFValue(EndNode);
      reader.ReadToEndElement(EndNode);
    }

    public override void WriteXml(XmlWriter writer)
    {
      MlWriter.WriteAttributeRectangleValue(writer, rectangle, "Rectangle");
    }

    public override void AddVectorToPath(SKPath path)
    {
      path.AddRect(rectangle, SKPathDirection.Clockwise);
    }

		public override void AddScaledVectorToPath(SKPath path, SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
		{
		}

		public override string ToString()
    {
      return $"Rectangle Element: ({rectangle.Left:0}, {rectangle.Top:0}, {rectangle.Width:0}, {rectangle.Height:0})";
    }

		public void SetEditPoint(SKPoint editPoint)
		{
			this.editPoint = editPoint;
		}

		public override void AddPoint(SKPoint point, bool IsTempPoint, Scale scale)
		{
			// View-space input is divided by the scale, e.g. (40, 60) at scale 2 becomes (20, 30),
			// to match the unscaled rectangle and anchor.
			SKPoint p = new SKPoint(point.X / scale.XScale, point.Y / scale.YScale);
            SKRect newRectangle = SKRect.Empty;

			switch (EditType)
			{
				case EditType.TopLeft:
					newRectangle = MoveTopLeftPoint(p);
					break;
				case EditType.TopRight:
					newRectangle = MoveTopRightPoint(p);
					break;
				case EditType.BottomLeft:
					newRectangle = MoveBottomLeftPoint(p);
					break;
				case EditType.BottomRight:
					newRectangle = MoveBottomRightPoint(p);
					break;
				case EditType.Top:
					newRectangle = MoveY1(p.Y);
					break;
				case EditType.Left:
					newRectangle = MoveX1(p.X);
					break;
				case EditType.Bottom:
					newRectangle = MoveY2(p.Y);
					break;
				case EditType.Right:
					newRectangle = MoveX2(p.X);
					break;
				// Drags by the distance from the last point, then makes p the reference, so each
				// call adds only the latest step: (10, 10) to (15, 12) drags by (5, 2).
				case EditType.ElementDrag:
					float x = p.X - editPoint.X;
					float y = p.Y - editPoint.Y;
					Drag(x, y);
					editPoint = p;
					break;
			}

			// Only resize handles reach the group scaling; IsTempPoint chooses preview or commit.
			switch (EditType)
			{
				case EditType.TopLeft:
				case EditType.TopRight:
				case EditType.BottomLeft:
				case EditType.BottomRight:
				case EditType.Top:
				case EditType.Left:
				case EditType.Bottom:
				case EditType.Right:
                    if (IsTempPoint)
                    {
                        ScaleGroup(newRectangle);
                    }
                    else
                    {
                        SetScaleGroup(newRectangle);
                    }
					break;
			}


			Invalidate();
		}
		/// <summary>
		/// editPoint is the fixed opposite corner: anchor (100, 80) and point (20, 10) give (20,
		/// 10, 80, 70); passing the anchor gives a negative width or height.
		/// </summary>
		public SKRect MoveTopLeftPoint(SKPoint point)
		{
			return SKRect.Create(point.X, point.Y, editPoint.X - point.X, editPoint.Y - point.Y);
		}

		public SKRect MoveTopRightPoint(SKPoint point)
		{
			return SKRect.Create(editPoint.X, point.Y, point.X - editPoint.X, editPoint.Y - point.Y);
		}
		public SKRect MoveBottomLeftPoint(SKPoint point)
		{
			return SKRect.Create(point.X, editPoint.Y, editPoint.X - point.X, point.Y - editPoint.Y);
		}
		public SKRect MoveBottomRightPoint(SKPoint point)
		{
			return SKRect.Create(editPoint.X, editPoint.Y, point.X - editPoint.X, point.Y - editPoint.Y);
		}
		/// <summary>
		/// Side moves keep the other axis from the current rectangle; with a right edge of 50 as
		/// anchor, x1 = 20 gives width 30.
		/// </summary>
		public SKRect MoveX1(float x1)
		{
			return SKRect.Create(x1, rectangle.Top, editPoint.X - x1, rectangle.Height);
		}
		public SKRect MoveX2(float x2)
		{
			return SKRect.Create(editPoint.X, rectangle.Top, x2 - editPoint.X, rectangle.Height);
		}

		public SKRect MoveY1(float y1)
		{
			return SKRect.Create(rectangle.Left, y1, rectangle.Width, editPoint.Y - y1);
		}
		public SKRect MoveY2(float y2)
		{
			return SKRect.Create(rectangle.Left, editPoint.Y, rectangle.Width, y2 - editPoint.Y);
		}

		internal override void GroupDragScale(SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy)
		{
        }

        public SKRect OriginalScalingRectangle { get; set; }
        /// <summary>
        /// Factors are relative to the snapshot, not the previous call, so previews do not
        /// compound: snapshot (0, 0, 100, 50) and new (10, 0, 200, 100) give scales 2 and 2, shift
        /// (10, 0), pivot (0, 0).
        /// </summary>
        private void ScaleGroup(SKRect newRectangle)
        {
            float xscale = newRectangle.Width / OriginalScalingRectangle.Width;
            float yscale = newRectangle.Height / OriginalScalingRectangle.Height;
            float dragx = newRectangle.Left - OriginalScalingRectangle.Left;
            float dragy = newRectangle.Top - OriginalScalingRectangle.Top;
            rectangle = RectangleExtensions.FloatFromDiagonal(
                newRectangle.Left,
                newRectangle.Top,
                newRectangle.Right,
                newRectangle.Bottom);
            Group?.TempDragScale(new SKPoint(OriginalScalingRectangle.Left, OriginalScalingRectangle.Top),
                xscale,
                yscale,
                dragx,
                dragy);
        }

        /// <summary>
        /// Same factors as ScaleGroup, committed through DragScale; the frame then takes the
        /// group's reported bounds when a group is present.
        /// </summary>
        private void SetScaleGroup(SKRect newRectangle)
        {
            float xscale = newRectangle.Width / OriginalScalingRectangle.Width;
            float yscale = newRectangle.Height / OriginalScalingRectangle.Height;
            float dragx = newRectangle.Left - OriginalScalingRectangle.Left;
            float dragy = newRectangle.Top - OriginalScalingRectangle.Top;
            rectangle = RectangleExtensions.FloatFromDiagonal(
                newRectangle.Left,
                newRectangle.Top,
                newRectangle.Right,
                newRectangle.Bottom);
            Group?.DragScale(new SKPoint(OriginalScalingRectangle.Left, OriginalScalingRectangle.Top),
                xscale,
                yscale,
                dragx,
                dragy);
            rectangle = Group?.GetBounds() ?? rectangle;
        }

		/// <summary>
		/// The rectangle moves in unscaled units while the group receives the distances multiplied
		/// by the layout scale.
		/// </summary>
		public override void Drag(float x, float y)
		{
			rectangle.Offset(x, y);
			if (Group == null || Layout == null)
			{
				return;
			}
			Group.Drag(x * Layout.Scale.XScale, y * Layout.Scale.YScale, Layout);

			UpdateRequired = true;
		}
		/// <summary>
		/// The outline's stroke is a fixed 1 rather than following the layout ratio.
		/// </summary>
		public override void PaintSelectionPoints(SKCanvas canvas, Scale scale, SKPoint offset, bool paintPath)
		{
			var scaledRect = SKRect.Create(rectangle.Left * scale.XScale,
				rectangle.Top * scale.YScale,
				rectangle.Width * scale.XScale,
				rectangle.Height * scale.YScale);

			PaintSelectionPoint(canvas, new SKPoint(scaledRect.Left + offset.X, scaledRect.Top + offset.Y));
			PaintSelectionPoint(canvas, new SKPoint(scaledRect.Right + offset.X, scaledRect.Top + offset.Y));
			PaintSelectionPoint(canvas, new SKPoint(scaledRect.Right + offset.X, scaledRect.Bottom + offset.Y));
			PaintSelectionPoint(canvas, new SKPoint(scaledRect.Left + offset.X, scaledRect.Bottom + offset.Y));

			if (paintPath)
			{
				using (var paint = new SKPaint() { Style = SKPaintStyle.Stroke, Color = SKColors.Black, StrokeWidth = 1f })
				{
					canvas.DrawRect(
						SKRect.Create(
							scaledRect.Left + offset.X,
							scaledRect.Top + offset.Y,
							scaledRect.Width,
							scaledRect.Height),
						paint);
				}
			}
		}

		public override void SetEditTypeByPoint(SKPoint p, Scale scale)
		{
			OriginalScalingRectangle = rectangle;
			SetEditTypeForRectangleByPoint(rectangle, p, scale);
		}

		public override bool CheckForDragState(SKPoint p, Scale scale)
		{
			return CheckDragStateForRectangleByPoint(rectangle, p, scale);
		}

		#region IDSISerializer Members
		/// <summary>
		/// Read consumes this version value without checking it.
		/// </summary>
		private static readonly short FILEVER = 100;

		public void Read(ProjectReader reader)
		{
			reader.ReadInt16();
			
			rectangle = reader.ReadRectangle();
		}

		public int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			writer.Write(rectangle);
			return 18;   // return the size of the element block
		}
		#endregion
		/// <summary>
		/// Multiplies position and size alike: (10, 20, 30, 40) by 2 and 0.5 becomes (20, 10, 60,
		/// 20); the group itself is not scaled.
		/// </summary>
		internal override void Scale(float xscale, float yscale)
		{
			var left = rectangle.Left * xscale;
			var top = rectangle.Top * yscale;
			var width = rectangle.Width * xscale;
			var height = rectangle.Height * yscale;
			rectangle = SKRect.Create(left, top, width, height);
			UpdateRequired = true;
		}
    public override AbstractVectorElement Clone()
    {
      // The copy carries the rectangle and shares the same group and layout.
      return new GroupScalingRectangle
      {
        rectangle = rectangle,
        Group = Group,
        Layout = Layout,
        OriginalScalingRectangle = OriginalScalingRectangle
      };
    }

    /// <summary>
    /// The group's bounds take precedence over the frame when a group is present.
    /// </summary>
    public override SKRect GetBounds()
    {
      return Group?.GetBounds() ?? rectangle;
    }
  }
}
