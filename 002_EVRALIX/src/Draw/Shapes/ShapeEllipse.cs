using SkiaSharp;
using System.Xml.Serialization;

namespace EVRALIX.Draw.Shapes
{
	/// <summary>
	/// Class to create the path for an ellipse shape
	/// </summary>
	public class ShapeEllipse : Shape
	{
		#region Public Properties
		/// <summary>
		/// Shape type implemented by derived classes
		/// </summary>
		/// <value></value>
		public override ShapeType ShapeType
		{
			get { return EVRALIX.Draw.Shapes.ShapeType.Ellipse; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Creates the path for this shape.
		/// </summary>
		protected override void CreatePath()
		{
			// Reuses one path object and clears it, so callers holding the path see the new
			// outline.
			if (this.path == null)
				this.path = new SKPath();
			this.path.Reset();
			this.path.AddOval(shapeBounds, SKPathDirection.Clockwise);
		}
		/// <summary>
		/// Creates the text box for this shape.
		/// </summary>
		protected override void CreateTextBox()
		{
			// The text box is relative to the shape, starting at 17% of width and height with a
			// size of 66% of each; a 100 by 50 ellipse gives left 17, top 8.5, width 66, height
			// 33.
			this.TextBox = SKRect.Create(0.17f * shapeBounds.Width, 0.17f * shapeBounds.Height,
			  0.66f * shapeBounds.Width, 0.66f * shapeBounds.Height);
		}
		/// <summary>
		/// Rotates this shape clockwise
		/// </summary>
		public override void RotateClockwise()
		{
			// An ellipse is symmetric, so a quarter turn only swaps width and height; clockwise
			// and counter-clockwise give the same result.
			ShapeBounds = new SKRectI(0, 0, this.shapeBounds.Height, this.shapeBounds.Width);
		}
		/// <summary>
		/// Rotates this shape counter clockwise
		/// </summary>
		public override void RotateCounterClockwise()
		{
			ShapeBounds = new SKRectI(0, 0, this.shapeBounds.Height, this.shapeBounds.Width);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ShapeEllipse"/> class.
		/// </summary>
		public ShapeEllipse()
			: base()
		{
		}
		#endregion
	}
}
