/*
 * Provides the shared base for vector overlay elements: editing-state tracking, change events, a
 * cursor for each edit handle, and hit-test helpers that subclasses call from their abstract
 * members. Callers move an element through BeginCreating or BeginEditing, feed pointer positions
 * to subclass members, and finish with EndEditing. The rectangle and point-group helpers compare a
 * view-space pointer against element geometry multiplied by a Scale, within 3 units. They record
 * the chosen handle in EditType and its anchor in editPoint. DashStyleExtensions maps DashStyle
 * values to Skia dash effects.
 */
using Avalonia;
using Avalonia.Input;
using Avalonia.Platform;
using EVRALIX.Draw;
using EVRALIX.Project.Layout;
using SkiaSharp;
using System;
using System.Xml;
using Avalonia.Controls;
using Avalonia.Media.Imaging;

namespace EVRALIX.Project.Overlays.VectorElements
{
  /// <summary>
  /// Represents a basic vectorized shape drawn in 
  /// on the custom control.
  /// </summary>
  public abstract class AbstractVectorElement
  {
    /// <summary>
    /// Shared by all elements and set once by the static constructor; SetCursor assigns it for
    /// PointRemove.
    /// </summary>
    public static Cursor RedCross { get; private set; }

    static AbstractVectorElement()
    {
      try
      {
        // Any failure opening or decoding the image lands in the catch, which falls back to the
        // default cursor so type initialisation still succeeds.
        using (var stream = AssetLoader.Open(new Uri("avares://RalneVel/Resources/RedCross.png")))
        {
          var bitmap = new Avalonia.Media.Imaging.Bitmap(stream);
          // The hotspot is the image centre, e.g. a 32 by 32 image gives (16, 16).
          var hotspot = new PixelPoint(bitmap.PixelSize.Width / 2, bitmap.PixelSize.Height / 2);
          RedCross = new Cursor(bitmap, hotspot);
        }
      }
      catch
      {
        RedCross = Cursor.Default;
      }
    }
    private static void Dispose()
    {
      RedCross?.Dispose();
      RedCross = null;
    }

    public event EventHandler? EditingComplete;
    protected void OnEditingComplete(EventArgs e)
    {
      EditingComplete?.Invoke(this, e);
    }

    public event EventHandler? Invalidated;
    protected void OnInvalidated(EventArgs e)
    {
      Invalidated?.Invoke(this, e);
    }

    public event EventHandler? UpdateStateChanged;
    private void OnUpdateStateChanged(System.EventArgs e)
    {
      UpdateStateChanged?.Invoke(this, e);
    }

    /// <summary>
    /// ResetUpdateRequired clears this field directly, so that reset raises no UpdateStateChanged
    /// event.
    /// </summary>
    private bool updateRequired = false;

    public bool UpdateRequired
    {
      get
      {
        return updateRequired;
      }
      set
      {
        // The event fires only on a real transition, so repeated sets of true during a drag notify
        // once.
        if (updateRequired != value)
        {
          updateRequired = value;
          OnUpdateStateChanged(EventArgs.Empty);
        }
      }
    }
    public EditType EditType { get; set; }

    private EditingState editingState = EditingState.NotEditing;
    public EditingState EditingState
    {
      get
      {
        return editingState;
      }
      set
      {
        editingState = value;
      }
    }

		public AbstractVectorElement()
		{
			EditType = EditType.Unspecified;
			EditingState = EditingState.NotEditing;
		}

    public void ResetUpdateRequired()
    {
      updateRequired = false;
    }
    public void Invalidate()
    {
      OnInvalidated(EventArgs.Empty);
    }

    public bool IsEditing
    {
      get
      {
        return EditingState == EditingState.Editing;
      }
    }
    public bool IsCreating
    {
      get
      {
        return EditingState == EditingState.Creating;
      }
    }

    /// <summary>
    /// Both Begin methods reset awaitingFirstPoint and addingTempPoints so subclass point handling
    /// starts fresh, then Invalidate so the view redraws in the new state.
    /// </summary>
    public virtual void BeginCreating()
    {
			awaitingFirstPoint = true;
			addingTempPoints = false;
			EditingState = EditingState.Creating;
			Invalidate();
    }
    /// <summary>
    /// Unlike BeginCreating, this also clears EditType, so no handle from an earlier edit stays
    /// selected until SetEditTypeByPoint picks one.
    /// </summary>
    public virtual void BeginEditing()
    {
			EditType = EditType.Unspecified;
      
			awaitingFirstPoint = true;
			addingTempPoints = false;
			EditingState = EditingState.Editing;
			Invalidate();
    }
    /// <summary>
    /// EditingComplete is raised before Invalidated, so listeners see the finished state before the
    /// redraw request.
    /// </summary>
    public virtual void EndEditing()
    {
      EditType = EditType.Unspecified;
      EditingState = EditingState.NotEditing;
      OnEditingComplete(EventArgs.Empty);
      Invalidate();
    }

    /// <summary>
    /// PaintPath scales and offsets whatever AddVectorToPath emits, so subclasses add geometry
    /// there in unscaled element coordinates.
    /// </summary>
    abstract public void AddVectorToPath(SKPath path);
		abstract public void AddScaledVectorToPath(SKPath path, SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy);
		abstract public void WriteXml(XmlWriter writer);

    abstract public void AddPoint(SKPoint point, bool IsTempPoint, Scale scale);
    abstract public void Drag(float x, float y);
    abstract public void PaintSelectionPoints(SKCanvas canvas, Scale scale, SKPoint offset, bool paintPath);
    abstract public bool CheckForDragState(SKPoint p, Scale scale);
    abstract public void SetEditTypeByPoint(SKPoint p, Scale scale);
    abstract internal void Scale(float xscale, float yscale);
    abstract internal void GroupDragScale(SKPoint scalePoint, float xscale, float yscale, float dragx, float dragy);
    abstract public AbstractVectorElement Clone();
    abstract public SKRect GetBounds(); 

    /// <summary>
    /// Set true by both Begin methods and false by the handle helpers once a handle is grabbed.
    /// </summary>
    protected bool awaitingFirstPoint;
    protected bool addingTempPoints;

    /// <summary>
    /// pointIndex is written only by SetEditTypeForPointGroupByPoint and names the grabbed point.
    /// </summary>
    protected int pointIndex = 0;
    protected SKPoint editPoint;

    /// <summary>
    /// Draws a hollow 4 by 4 square centred on p, multiplied by the layout ratios: ratios of 1.5
    /// give a 6 by 6 square starting 3 units up and left of p.
    /// </summary>
    protected static void PaintSelectionPoint(SKCanvas canvas, SKPoint p)
    {
      using (var paint = new SKPaint() { Style = SKPaintStyle.Stroke, Color = SKColors.Black, StrokeWidth = 1 * ImageViewLayout.XRatio })
      {
        canvas.DrawRect(p.X - 2 * ImageViewLayout.XRatio, p.Y - 2 * ImageViewLayout.YRatio, 4 * ImageViewLayout.XRatio, 4 * ImageViewLayout.YRatio, paint);
      }
    }

    /// <summary>
    /// Draws a 2 by 2 square centred on p twice, filled and then outlined, sized by the layout
    /// ratios.
    /// </summary>
    protected static void PaintPinPoint(SKCanvas canvas, SKPoint p)
    {
      using (var paint = new SKPaint() { Style = SKPaintStyle.Fill, Color = SKColors.Black })
      {
        canvas.DrawRect(p.X - 1 * ImageViewLayout.XRatio, p.Y - 1 * ImageViewLayout.YRatio, 2 * ImageViewLayout.XRatio, 2 * ImageViewLayout.YRatio, paint);
      }
      using (var paint = new SKPaint() { Style = SKPaintStyle.Stroke, Color = SKColors.Black, StrokeWidth = 1 * ImageViewLayout.XRatio })
      {
        canvas.DrawRect(p.X - 1 * ImageViewLayout.XRatio, p.Y - 1 * ImageViewLayout.YRatio, 2 * ImageViewLayout.XRatio, 2 * ImageViewLayout.YRatio, paint);
      }
    }

    // this is the most generic way to paint paths...
    public void PaintPath(SKCanvas canvas, Scale scale, Avalonia.Point offset)
    {
      using (var path = new SKPath())
      {
        AddVectorToPath(path);
        // Concat(translation, scale) applies the scale to a point before the translation, so (10,
        // 20) with scale 2 and offset (5, 5) lands at (25, 45).
        SKMatrix matrix = SKMatrix.CreateScale(scale.XScale, scale.YScale);
        matrix = SKMatrix.Concat(SKMatrix.CreateTranslation((float)offset.X, (float)offset.Y), matrix);
        path.Transform(matrix);
        using (var paint = new SKPaint() { Style = SKPaintStyle.Stroke, Color = SKColors.Black, StrokeWidth = 1 * ImageViewLayout.XRatio })
        {
          canvas.DrawPath(path, paint);
        }
      }
    }

    /// <summary>
    /// Corner and side handles get the matching resize cursor; PointDrag, PointAdd and Unspecified
    /// get the cross, ElementDrag the hand, PointRemove RedCross, and any other value the default.
    /// </summary>
    public void SetCursor(Control control)
    {
      switch (EditType)
      {
        case EditType.Unspecified:
          if (control.Cursor == null || control.Cursor != new Cursor(StandardCursorType.Cross))
          {
            control.Cursor = new Cursor((StandardCursorType.Cross));
          }
          break;
        case EditType.TopLeft:
          if (control.Cursor == null || control.Cursor != new Cursor((StandardCursorType.TopLeftCorner)))
          {
            control.Cursor = new Cursor((StandardCursorType.TopLeftCorner));
          }
          break;
        case EditType.TopRight:
          if (control.Cursor == null || control.Cursor != new Cursor((StandardCursorType.TopRightCorner)))
          {
            control.Cursor = new Cursor((StandardCursorType.TopRightCorner));
          }
          break;
        case EditType.BottomLeft:
          if (control.Cursor == null || control.Cursor != new Cursor((StandardCursorType.BottomLeftCorner)))
          {
            control.Cursor = new Cursor((StandardCursorType.BottomLeftCorner));
          }
          break;
        case EditType.BottomRight:
          if (control.Cursor == null || control.Cursor != new Cursor((StandardCursorType.BottomRightCorner)))
          {
            control.Cursor = new Cursor((StandardCursorType.BottomRightCorner));
          }
          break;
        case EditType.Top:
          if (control.Cursor == null || control.Cursor != new Cursor((StandardCursorType.TopSide)))
          {
            control.Cursor = new Cursor((StandardCursorType.TopSide));
          }
          break;
        case EditType.Left:
          if (control.Cursor == null || control.Cursor != new Cursor((StandardCursorType.LeftSide)))
          {
            control.Cursor = new Cursor((StandardCursorType.LeftSide));
          }
          break;
        case EditType.Bottom:
          if (control.Cursor == null || control.Cursor != new Cursor((StandardCursorType.BottomSide)))
          {
            control.Cursor = new Cursor((StandardCursorType.BottomSide));
          }
          break;
        case EditType.Right:
          if (control.Cursor == null || control.Cursor != new Cursor((StandardCursorType.RightSide)))
          {
            control.Cursor = new Cursor((StandardCursorType.RightSide));
          }
          break;
        case EditType.PointDrag:
          if (control.Cursor == null || control.Cursor != new Cursor(StandardCursorType.Cross))
          {
            control.Cursor = new Cursor((StandardCursorType.Cross));
          }
          break;
        case EditType.ElementDrag:
          if (control.Cursor == null || control.Cursor != new Cursor((StandardCursorType.Hand)))
          {
            control.Cursor = new Cursor((StandardCursorType.Hand));
          }
          break;
				case EditType.PointAdd:
					if (control.Cursor == null || control.Cursor != new Cursor(StandardCursorType.Cross))
					{
						control.Cursor = new Cursor((StandardCursorType.Cross));
					}
					break;
        case EditType.PointRemove:
          if (control.Cursor != RedCross)
          {
            control.Cursor = RedCross;
          }
					break;
        default:
          if (control.Cursor != Cursor.Default) control.Cursor = Cursor.Default;
          break;
			}
    }

    /// <summary>
    /// True only when p lies strictly inside the scaled rectangle shrunk by 3 on every side, so
    /// points near an edge stay with the handle logic: with (0, 0, 100, 100) at scale 1, (50, 50)
    /// gives true and (2, 50) false.
    /// </summary>
    protected static bool CheckDragStateForRectangleByPoint(SKRect rectangle, SKPoint p, Scale scale)
		{
			double left = rectangle.Left * scale.XScale;
			double right = rectangle.Right * scale.XScale;
			double top = rectangle.Top * scale.YScale;
			double bottom = rectangle.Bottom * scale.YScale;

			double x = p.X;
			double y = p.Y;

			if (x > left + 3 && x < right - 3 &&
					y > top + 3 && y < bottom - 3)
			{
				return true;
			}
			return false;
    }
    /// <summary>
    /// The fixed corner for an edit of the chosen handle: the corner opposite it, or the clicked
    /// point for a drag.
    /// </summary>
    protected SKPoint GetEditAnchorForRectangle(SKRect rectangle, SKPoint clicked)
		{
			// Side handles share an anchor with a neighbouring corner: Left and Top use
			// bottom-right like TopLeft, Right uses bottom-left, Bottom uses top-right.
			switch (EditType)
			{
				case EditType.TopLeft:
				case EditType.Left:
				case EditType.Top:
					return new SKPoint(rectangle.Right, rectangle.Bottom);
				case EditType.TopRight:
				case EditType.Right:
					return new SKPoint(rectangle.Left, rectangle.Bottom);
				case EditType.BottomLeft:
				case EditType.Bottom:
					return new SKPoint(rectangle.Right, rectangle.Top);
				case EditType.BottomRight:
					return new SKPoint(rectangle.Left, rectangle.Top);
				default:
					return clicked;
			}
    }
    /// <summary>
    /// Tests p in view space against the scaled edges with a band of 3 on either side, sets
    /// EditType to the handle found, and stores in editPoint the unscaled corner that the resize
    /// keeps fixed.
    /// </summary>
    protected void SetEditTypeForRectangleByPoint(SKRect rectangle, SKPoint p, Scale scale)
		{
			// An element drag in progress keeps its mode; only the reference point is refreshed,
			// as p multiplied by the scale.
			if (this.EditType == EditType.ElementDrag)
			{
                editPoint = new SKPoint(p.X * scale.XScale, p.Y * scale.YScale);
                return;
			}

			double left = rectangle.Left * scale.XScale;
			double right = rectangle.Right * scale.XScale;
			double top = rectangle.Top * scale.YScale;
			double bottom = rectangle.Bottom * scale.YScale;

			double x = p.X;
			double y = p.Y;

			// The left band is tested first, so on a rectangle at most 6 units wide in view space
			// a point near both edges picks a left handle. Within a band, y only chooses corner
			// versus side: any other y gives Left or Right.
			if (x >= left - 3 && x <= left + 3)
			{
				if (y >= top - 3 && y <= top + 3)
				{
					EditType = EditType.TopLeft;
                    editPoint = new SKPoint(rectangle.Right, rectangle.Bottom);
                    awaitingFirstPoint = false;
					return;
				}
				else if (y >= bottom - 3 && y <= bottom + 3)
				{
					EditType = EditType.BottomLeft;
                    editPoint = new SKPoint(rectangle.Right, rectangle.Top);
                    awaitingFirstPoint = false;
					return;
				}
				else
				{
					EditType = EditType.Left;
                    editPoint = new SKPoint(rectangle.Right, rectangle.Top);
                    awaitingFirstPoint = false;
					return;
				}
			}
			else if (x >= right - 3 && x <= right + 3)
			{
				if (y >= top - 3 && y <= top + 3)
				{
					EditType = EditType.TopRight;
                    editPoint = new SKPoint(rectangle.Left, rectangle.Bottom);
                    awaitingFirstPoint = false;
					return;
				}
				else if (y >= bottom - 3 && y <= bottom + 3)
				{
					EditType = EditType.BottomRight;
                    editPoint = new SKPoint(rectangle.Left, rectangle.Top);
                    awaitingFirstPoint = false;
					return;
				}
				else
				{
					EditType = EditType.Right;
                    editPoint = new SKPoint(rectangle.Left, rectangle.Top);
                    awaitingFirstPoint = false;
					return;
				}
			}
			else
			{
				if (y >= top - 3 && y <= top + 3)
				{
					EditType = EditType.Top;
                    editPoint = new SKPoint(rectangle.Left, rectangle.Bottom);
                    awaitingFirstPoint = false;
					return;
				}
				else if (y >= bottom - 3 && y <= bottom + 3)
				{
					EditType = EditType.Bottom;
                    editPoint = new SKPoint(rectangle.Left, rectangle.Top);
                    awaitingFirstPoint = false;
					return;
				}
			}
			// Nothing hit: the handle is cleared and the element waits for a first point again.
			EditType = EditType.Unspecified;
			awaitingFirstPoint = true;
			return;
		}

    /// <summary>
    /// On a hit within a 3-unit square around a scaled point, the unscaled point becomes editPoint,
    /// its index goes to pointIndex and the mode becomes PointDrag.
    /// </summary>
    protected void SetEditTypeForPointGroupByPoint(SKPoint[] points, SKPoint p, Scale scale)
		{
			// Whole-element and add or remove modes are left as they are, so hovering over a point
			// does not replace them with PointDrag.
			if (EditType == EditType.ElementDrag || EditType == EditType.PointAdd || EditType == EditType.PointRemove)
				return;
        
			// Runs from the last point down, so when handles overlap the later point in the array
			// wins.
			for (int i = points.Length - 1; i >= 0; i--)
			{
				var point = points[i];
				double x = point.X * scale.XScale;
				double y = point.Y * scale.YScale;
				if (p.X >= x - 3 && p.X <= x + 3 &&
						p.Y >= y - 3 && p.Y <= y + 3)
				{
            editPoint = point;
            awaitingFirstPoint = false;
          pointIndex = i;
          EditType = EditType.PointDrag;
          return;
				}
			}
      // No point hit: EditType is cleared but awaitingFirstPoint and editPoint keep their earlier
      // values.
      EditType = EditType.Unspecified;
		}
  }

      #region tooltool
    public static class DashStyleExtensions
    {
      /// <summary>
      /// Intervals alternate on and off lengths with phase 0; DashDot, for instance, is 4 on, 2
      /// off, 1 on, 2 off.
      /// </summary>
      public static SKPathEffect ToPathEffect(this DashStyle dashStyle)
      {
        // Define the dash intervals and phase for each DashStyle value
        float[] intervals;
          switch (dashStyle)
          {
              case DashStyle.Solid:
                  // A gap of 0 after a length of 1 gives a continuous line.
                  return SKPathEffect.CreateDash(new float[] { 1, 0 }, 0);
                  
              case DashStyle.Dash:
                  intervals = new float[] { 4, 4 };
                  break;
              case DashStyle.Dot:
                  intervals = new float[] { 1, 3 };
                  break;
              case DashStyle.DashDot:
                  intervals = new float[] { 4, 2, 1, 2 };
                  break;
              case DashStyle.DashDotDot:
                  intervals = new float[] { 4, 2, 1, 2, 1, 2 };
                  break;
              case DashStyle.Custom:
                  intervals = new float[] { 1, 1 };
                  break;
              default:
                  throw new ArgumentOutOfRangeException(nameof(dashStyle), dashStyle, null);
          }

          return SKPathEffect.CreateDash(intervals, 0);
      }
    }

      #endregion
}
