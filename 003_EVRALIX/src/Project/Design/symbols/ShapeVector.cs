/*
 * Turns shape outlines, stored as points in a 0–10000 box, into screen coordinates for drawing. A
 * SetAdjust overload must run first: it maps the shape's placement rectangle through view offset,
 * scroll, zoom and margin, and stores the corners, scale and flip or rotate flags in static
 * fields. AdjustedX and AdjustedY then read those fields to place each point of Coordinates inside
 * that rectangle. Because the fields are static, every ShapeVector instance shares them, and
 * whichever SetAdjust call ran last governs all later point mapping. ShapeAdjustContext holds the
 * same set of values as an immutable value.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

using EVRALIX.Project.Types;
using EVRALIX.Project.Layout;



namespace EVRALIX.Project.Design.symbols
{
	#region ShapeAdjustContext
	/// <summary>
	/// Holds the screen adjustment values computed for drawing a shape
	/// </summary>
	public readonly struct ShapeAdjustContext
	{
		/// <summary>
		/// Screen-space corners of the shape's rectangle, as SetAdjust computes them.
		/// </summary>
		public readonly float X1;
		public readonly float Y1;
		public readonly float X2;
		public readonly float Y2;
		/// <summary>
		/// Screen units per coordinate unit, as SetAdjust's scalex and scaley.
		/// </summary>
		public readonly double ScaleX;
		public readonly double ScaleY;
		public readonly bool IsHorzFlipped;
		public readonly bool IsVertFlipped;
		public readonly bool IsRotated;

		public ShapeAdjustContext(float x1, float y1, float x2, float y2, double scaleX, double scaleY, bool isHorzFlipped, bool isVertFlipped, bool isRotated)
		{
			X1 = x1;
			Y1 = y1;
			X2 = x2;
			Y2 = y2;
			ScaleX = scaleX;
			ScaleY = scaleY;
			IsHorzFlipped = isHorzFlipped;
			IsVertFlipped = isVertFlipped;
			IsRotated = isRotated;
		}

		/// <summary>
		/// Builds the rectangle from the two stored corners, left, top, right, bottom.
		/// </summary>
		public SKRect ViewRectangle
		{
			get { return new SKRect(X1, Y1, X2, Y2); }
		}
	}
	#endregion

	#region ShapeVector Class
	/// <summary>
	/// Shape vector class build up a description for an object
	/// </summary>
	public abstract class ShapeVector
	{
		#region Public Methods Attributes
		/// <summary>
		/// Points in a 0–10000 space spanning the shape's box; AdjustedX and AdjustedY index into
		/// this list.
		/// </summary>
		public List<SKPoint> Coordinates { get; protected set; } = new List<SKPoint>();
		#endregion Public Methods Attributes

		#region Internal Methods Attributes

		#endregion Internal Methods Attributes

		#region Private Methods Attributes

		/// <summary>
		/// Static, so these are shared by all shapes: SetAdjust writes them and AdjustedX and
		/// AdjustedY read them.
		/// </summary>
		protected static float x1 = 0;
		protected static float y1 = 0;
		protected static float x2 = 0;
		protected static float y2 = 0;
		/// <summary>
		/// Box size times zoom over 10000, e.g. width 200 at zoom 1.5 gives 0.03.
		/// </summary>
		protected static double scalex = 1.0f;
		protected static double scaley = 1.0f;
		protected static bool isHorzFlipped;
		protected static bool isVertFlipped;
		protected static bool isRotated;

		#endregion Private Methods Attributes

		#region Public Methods

		public abstract VectorType VectorType { get; }
		public ShapeVector()
		{ }

		//This sets all the parameters for the display.
		public static SKRect SetAdjust(float x01, float y01, float x02, float y02, DesignViewLayout layout)
		{
			SKPoint offset = layout.ViewOffset;
			SKPoint scroll = layout.ScrollPosition;
			float offsetx = offset.X + scroll.X;
			float offsety = offset.Y + scroll.Y;
			Avalonia.Thickness margin = layout.ActualMargin;
			double marginLeft = margin.Left;
			double marginTop = margin.Top;
			double scalefactor = layout.Zoom;

			// E.g. x01 = 50, offset plus scroll 10, zoom 2, left margin 5 gives (50 − 10) × 2 + 5
			// = 85.
			x1 = System.Convert.ToSingle((x01 - offsetx) * scalefactor + marginLeft);
			x2 = System.Convert.ToSingle((x02 - offsetx) * scalefactor + marginLeft);
			y1 = System.Convert.ToSingle((y01 - offsety) * scalefactor + marginTop);
			y2 = System.Convert.ToSingle((y02 - offsety) * scalefactor + marginTop);

			scalex = ((double)(x02 - x01) * scalefactor) / 10000;
			scaley = ((double)(y02 - y01) * scalefactor) / 10000;
			
			// Cleared here; the appearance overloads set them again after calling this.
			isHorzFlipped = false;
			isVertFlipped = false;
			isRotated = false;

			return new SKRect(x1, y1, x2, y2);
		}

		/// <summary>
		/// Maps with zero offset, zero margin and zoom 1, so screen corners equal the inputs.
		/// </summary>
		public static SKRect SetAdjust(float x01, float y01, float x02, float y02)
		{
			SKPoint offset = SKPoint.Empty;
			SKPoint scroll = SKPoint.Empty;
			float offsetx = offset.X + scroll.X;
			float offsety = offset.Y + scroll.Y;
			Avalonia.Thickness margin = new Avalonia.Thickness();
			double marginLeft = margin.Left;
			double marginTop = margin.Top;
			double scalefactor = 1;

			x1 = System.Convert.ToSingle((x01 - offsetx) * scalefactor + marginLeft);
			x2 = System.Convert.ToSingle((x02 - offsetx) * scalefactor + marginLeft);
			y1 = System.Convert.ToSingle((y01 - offsety) * scalefactor + marginTop);
			y2 = System.Convert.ToSingle((y02 - offsety) * scalefactor + marginTop);
			
			scalex = ((double)(x02 - x01) * scalefactor) / 10000;
			scaley = ((double)(y02 - y01) * scalefactor) / 10000;
			
			isHorzFlipped = false;
			isVertFlipped = false;
			isRotated = false;

			// Built from the inputs, which match the computed corners under this identity mapping.
			return new SKRect(x01, y01, x02, y02);
		}

		/// <summary>
		/// SetAdjust(ObjectAppearance appearance, DesignViewLayout layout) overload to set the screen adjustment scheme for a view layout
		/// </summary>
		/// <param name="appearance"></param>
		/// <param name="layout"></param>
		/// <returns></returns>
		public static SKRect SetAdjust(ObjectAppearance appearance, DesignViewLayout layout)
		{
			SKRect r = SetAdjust((float)appearance.Placement.X, (float)appearance.Placement.Y, (float)(appearance.Placement.X + appearance.Symbol.Width), (float)(appearance.Placement.Y + appearance.Symbol.Height), layout);
			// Must follow the SetAdjust call above, which resets these flags to false.
			isHorzFlipped = appearance.Symbol.IsFlipHorizontal;
			isVertFlipped = appearance.Symbol.IsFlipVertical;
			// Any nonzero rotation takes the same single quarter-turn mapping in AdjustedX and
			// AdjustedY.
			isRotated = appearance.Symbol.Rotation != 0;

			return r;
		}

		/// <summary>
		/// SetAdjust(ObjectAppearance appearance) overload to set the screen adjustment scheme without a view layout
		/// </summary>
		/// <param name="appearance"></param>
		/// <returns></returns>
		public static SKRect SetAdjust(ObjectAppearance appearance)
		{
			SKRect r = SetAdjust((float)appearance.Placement.X, (float)appearance.Placement.Y, (float)(appearance.Placement.X + appearance.Symbol.Width), (float)(appearance.Placement.Y + appearance.Symbol.Height));
			isHorzFlipped = appearance.Symbol.IsFlipHorizontal;
			isVertFlipped = appearance.Symbol.IsFlipVertical;
			isRotated = appearance.Symbol.Rotation != 0;

			return r;
		}

		public float AdjustedX(int i)
		{
			float posx = Coordinates[i].X;
			float posy = Coordinates[i].Y;

			// Rotation maps a point (x, y) to (10000 − y, x) before any flip is applied.
			if (isRotated)
			{ posx = 10000 - posy; }

			if (isHorzFlipped)
			{ posx = (10000 - posx); }

			// E.g. x1 = 100, x2 = 300, posx = 5000: (5000 + 5000 × 200) / 10000 = 100.5, plus 0.5
			// gives 101, so 201.
			return x1 + (((5000.0F + (posx * (x2 - x1))) / 10000) + 0.5F);
		}

		public float AdjustedY(int i)
		{
			float posx = Coordinates[i].X;
			float posy = Coordinates[i].Y;

			if (isRotated)
			{ posy = posx; }

			if (isVertFlipped)
			{ posy = 10000 - posy; }

			// Same scaling and half-unit offsets as AdjustedX, using the vertical corners.
			return y1 + (((5000.0F + (posy * (y2 - y1))) / 10000) + 0.5F);
		}

		public abstract bool IsImage { get; }

		public virtual bool IsFilled { get { return false; } }

		/// <summary>
		/// Draws the shape onto the canvas for the given appearance.
		/// </summary>
		public abstract void Paint(SKCanvas g, ObjectAppearance appearance);
		#endregion Public Methods

		#region Private Methods
		#endregion Private Methods
	}
	#endregion ShapeVector Class
}
