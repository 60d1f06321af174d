using System;
using System.Drawing;
using EVRALIX.Xml;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using SkiaSharp;
using System.Runtime.CompilerServices;

namespace EVRALIX.Draw.Shapes
{
	/// <summary>
	/// The base shape class that all shapes are derived from
	/// </summary>
	public abstract class Shape : IXmlReader, IXmlReaderPreProcess, IXmlReaderPostProcessing
	{
		#region Protected fields and properties

		/// <summary>
		/// flag to indicate the shape needs to be redrawn
		/// </summary>
		protected bool updateRequired = false;

		/// <summary>
		/// Path describing the shape, created by derived classes
		/// </summary>
		protected SKPath path;

		/// <summary>
		/// Size of the selection glyphs
		/// </summary>
		private const int GlyphSize = 7;
		#endregion

		#region Public Properties and Events
		/// <summary>
		/// Gets the type of the shape.
		/// </summary>
		/// <value>The type of the shape.</value>
		public abstract ShapeType ShapeType { get; }

		/// <summary>
		/// Event to indicate the shape path needs to redrawn
		/// </summary>
		public event EventHandler UpdateStateChanged;

		/// <summary>
		/// Raises the the UpdateStateChanged event.
		/// </summary>
		/// <param name="e">The </param>
		private void OnUpdateStateChanged(EventArgs e)
		{
			if (this.UpdateStateChanged != null)
			{
				this.UpdateStateChanged(this, e);
			}
		}
		/// <summary>
		/// Gets or sets the location.
		/// </summary>
		/// <value>The location.</value>
		public virtual SKPointI Location
		{
			get { return this.bounds.Location; }
			set
			{
				// Moves the shape while keeping its current width and height.
				this.bounds = new SKRectI(
				  value.X,
				  value.Y,
				  value.X + this.bounds.Width,
				  value.Y + this.bounds.Height);
				CreateTextBox();
			}
		}

		/// <summary>
		/// Gets or sets the shape's bounds.
		/// </summary>
		/// <value>The shape bounds.</value>
		public virtual SKRectI ShapeBounds
		{
			get { return this.shapeBounds; }
			set
			{
				this.shapeBounds = value;
				// Keeps Location and resizes bounds to the new shape size, then rebuilds path and
				// text box to match.
				this.bounds = new SKRectI(
				  Location.X,
				  Location.Y,
				  Location.X + this.shapeBounds.Width,
				  Location.Y + this.shapeBounds.Height);
				CreatePath();
				CreateTextBox();
			}
		}
		/// <summary>
		/// Gets or sets the bounds.
		/// </summary>
		/// <value>The bounds.</value>
		public virtual SKRectI Bounds
		{
			get { return this.bounds; }
			set
			{
				this.bounds = value;
				// Shape bounds are always relative, so their origin is reset to 0,0 with the new
				// size.
				this.shapeBounds = new SKRectI(0, 0, value.Width, value.Height);
				CreatePath();
				CreateTextBox();
			}
		}
		/// <summary>
		/// Gets or sets the orientation.
		/// </summary>
		/// <value>The orientation.</value>
		public ShapeOrientation Orientation { get; set; }
		/// <summary>
		/// Gets or sets the outline.
		/// </summary>
		/// <value>The outline.</value>
		public ShapeOutline Outline { get; set; }
		/// <summary>
		/// Gets or sets the fill.
		/// </summary>
		/// <value>The fill.</value>
		public ShapeFill Fill { get; set; }

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text { get; set; }
		/// <summary>
		/// Gets or sets the text box.
		/// </summary>
		/// <value>The text box.</value>
		public SKRect TextBox { get; set; } = SKRect.Empty;
		/// <summary>
		/// Gets or sets the text color.
		/// </summary>
		/// <value>The color of the text.</value>
		public SKColor TextColor { get; set; } = SKColors.Black;
		/// <summary>
		/// Gets or sets the font.
		/// </summary>
		/// <value>The font.</value>
		public SKFont Font { get; set; }
		/// <summary>
		/// Gets or sets the font family.
		/// </summary>
		/// <value>The font family.</value>
		private string fontFamily = "Arial";
		/// <summary>
		/// Gets or sets the size of the font.
		/// </summary>
		/// <value>The size of the font.</value>
		private float fontSize = 12f;
		/// <summary>
		/// Gets or sets the font style.
		/// </summary>
		/// <value>The font style.</value>
		private SKFontStyle fontStyle = SKFontStyle.Normal;
		/// <summary>
		/// Gets or sets a value indicating whether [vertical text].
		/// </summary>
		/// <value><c>true</c> if [vertical text]; otherwise, <c>false</c>.</value>
		public bool VerticalText { get; set; }
		/// <summary>
		/// Gets or sets the adjustment points.
		/// </summary>
		/// <value>The adjustment points.</value>
		public SKPoint[] AdjustmentPoints { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether this instance is selected.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is selected; otherwise, <c>false</c>.
		/// </value>
		public bool IsSelected { get; set; }

		/// <summary>
		/// The shape bounds relative to the shape's location
		/// </summary>
		protected SKRectI shapeBounds = SKRectI.Empty;

		/// <summary>
		/// The bounds of the shape
		/// </summary>
		protected SKRectI bounds = SKRectI.Empty;
		#endregion

		#region Constructor(s)
		/// <summary>
		/// Initializes a new instance of the <see cref="Shape"/> class.
		/// </summary>
		public Shape()
		{
		}
		#endregion

		#region IShape Members
		/// <summary>
		/// Paints the shape onto the specified canvas.
		/// </summary>
		/// <param name="canvas">The canvas.</param>
		/// <param name="zoom">The zoom factor.</param>
		public void Paint(SKCanvas canvas, float zoom)
		{
			// Nothing is drawn, not even text or glyphs, until an orientation has been loaded or
			// set.
			if (this.Orientation == null)
				return;

			// Store current transformation
			SKMatrix storedTransform = canvas.TotalMatrix;
			SKMatrix transform = new SKMatrix(canvas.TotalMatrix.Values);

			// Integer division: a width of 11 puts the rotation centre 5 units right of Location.
			SKPoint midPt = new SKPoint(Location.X + ShapeBounds.Width / 2, Location.Y + ShapeBounds.Height / 2);
			// Rotation is about the shape centre in zoomed coordinates, applied before zoom and
			// translation.
			transform = SKMatrix.Concat(transform, SKMatrix.CreateRotationDegrees((float)Orientation.Rotation, zoom * midPt.X, zoom * midPt.Y));
			transform = SKMatrix.Concat(transform, SKMatrix.CreateScale(zoom, zoom));
			// The translation is in unzoomed units; the scale above multiplies it by zoom, so at
			// zoom 2 a shape at X 10 moves by 20.
			transform = SKMatrix.Concat(transform, SKMatrix.CreateTranslation(Location.X, Location.Y));

			// Set new transformation
			canvas.SetMatrix(transform);

			// Paint shape
			if (this.path != null && this.Fill != null && this.Outline != null)
			{
				this.Fill.PaintPath(canvas, path);
				this.Outline.PaintPath(canvas, path);
			}
			if (IsSelected)
				PaintGlyphs(canvas);

			// Restore old transformation
			canvas.SetMatrix(storedTransform);

			// store transform again
			var storedTransform2 = canvas.TotalMatrix;
			var transform2 = new SKMatrix(storedTransform2.Values);

			// paint text
			if (this.Text != null && this.Font != null)
			{
				using var textPaint = new SKPaint()
				{
					Color = this.TextColor,
					IsAntialias = true
				};

				using var font = new SKFont(this.Font.Typeface, this.Font.Size, 
					this.Font.ScaleX, this.Font.SkewX);

				transform2 = SKMatrix.Concat(transform2, SKMatrix.CreateScale(zoom, zoom));
				// The ascent is negative, so subtracting it lowers the baseline to put the text top at
				// the box top.
				transform2 = SKMatrix.Concat(transform2, SKMatrix.CreateTranslation(TextBox.Left, TextBox.Top - font.Metrics.Ascent));

				if (this.VerticalText)
				{
					// Vertical text turns 90 degrees about the text origin, reading downward.
					transform2 = SKMatrix.Concat(transform2, SKMatrix.CreateRotationDegrees(90));
				}

				canvas.SetMatrix(transform2);
				canvas.DrawText(Text, 0, 0, SKTextAlign.Left, font, textPaint);
			}

			// Restore old transformation
			canvas.SetMatrix(storedTransform2);
		}

		/// <summary>
		/// Paints the glyphs.
		/// </summary>
		/// <param name="canvas">The canvas.</param>
		public void PaintGlyphs(SKCanvas canvas)
		{

			// Select the mit-point glyph paint attributes
			using (SKPaint midPaint = new SKPaint()
			{
				Color = new SKColor(68, 108, 157),
				Style = SKPaintStyle.Stroke
			})
			{
				// Select the edge-point glyph paint attributes
				using (SKPaint edgePaint = new SKPaint()
				{
					Color = new SKColor(89, 154, 231),
					Style = SKPaintStyle.Fill
				})
				{
					// Simplify logic
					var left = -3;
					// Corner glyphs are 7 units wide and start 3 left of Location; right is offset
					// by -3 twice, from left and again here.
					var right = left + ShapeBounds.Width - 3;
					var top = -3;
					var bottom = top + ShapeBounds.Height - 3;

					canvas.DrawOval(left, top, left + GlyphSize, top + GlyphSize, edgePaint);
					canvas.DrawOval(left, top, left + GlyphSize, top + GlyphSize, midPaint);

					canvas.DrawOval(right, top, right + GlyphSize, top + GlyphSize, edgePaint);
					canvas.DrawOval(right, top, right + GlyphSize, top + GlyphSize, midPaint);

					canvas.DrawOval(right, bottom, right + GlyphSize, bottom + GlyphSize, edgePaint);
					canvas.DrawOval(right, bottom, right + GlyphSize, bottom + GlyphSize, midPaint);

					canvas.DrawOval(left, bottom, left + GlyphSize, bottom + GlyphSize, edgePaint);
					canvas.DrawOval(left, bottom, left + GlyphSize, bottom + GlyphSize, midPaint);
				}

				// Select the mid-point glyph fill attributes
				using (SKPaint fillPaint = new SKPaint()
				{
					Color = new SKColor(0, 255, 0),
					Style = SKPaintStyle.Fill
				})
				{
					// Simplify logic
					var left = -3;
					// Mid glyphs sit half way along each side; width 20 with Location.X 0 gives
					// xMid 4.
					var xMid = left + ShapeBounds.Width / 2 - 3;
					var right = left + ShapeBounds.Width - 3;
					var top = -3;
					var yMid = top + ShapeBounds.Height / 2 - 3;
					var bottom = top + ShapeBounds.Height - 3;

					canvas.DrawRect(new SKRect(xMid, top, xMid + GlyphSize, top + GlyphSize), fillPaint);
					canvas.DrawRect(new SKRect(xMid, top, xMid + GlyphSize, top + GlyphSize), midPaint);

					canvas.DrawRect(new SKRect(right, yMid, right + GlyphSize, yMid + GlyphSize), fillPaint);
					canvas.DrawRect(new SKRect(right, yMid, right + GlyphSize, yMid + GlyphSize), midPaint);

					canvas.DrawRect(new SKRect(xMid, bottom, xMid + GlyphSize, bottom + GlyphSize), fillPaint);
					canvas.DrawRect(new SKRect(xMid, bottom, xMid + GlyphSize, bottom + GlyphSize), midPaint);

					canvas.DrawRect(new SKRect(left, yMid, left + GlyphSize, yMid + GlyphSize), fillPaint);
					canvas.DrawRect(new SKRect(left, yMid, left + GlyphSize, yMid + GlyphSize), midPaint);
				}
			}

			// Select AdjustmentPoint paint attributes
			using (var adPaint = new SKPaint()
			{
				Color = new SKColor(255, 255, 0),
				Style = SKPaintStyle.Fill
			})
			{
				if (AdjustmentPoints != null)
				{
					// Adjustment points are drawn in reverse order, so the first point ends up on
					// top.
					for (int i = AdjustmentPoints.Length - 1; i >= 0; i--)
					{
						SKPoint pt = AdjustmentPoints[i];
						// Each adjustment handle is a diamond reaching 4 units from the point in
						// each direction.
						SKPath adj = new SKPath();
						adj.MoveTo(pt.X - 4, pt.Y);
						adj.LineTo(pt.X, pt.Y - 4);
						adj.LineTo(pt.X + 4, pt.Y);
						adj.LineTo(pt.X, pt.Y + 4);
						adj.Close();

						canvas.DrawPath(adj, adPaint);
						using (var outline = new SKPaint()
						{
							Color = SKColors.Black,
							Style = SKPaintStyle.Stroke
						})
						{
							canvas.DrawPath(adj, outline);
						}
					}
				}
			}
		}

		public virtual void FlipHorizontal() { }

		public virtual void FlipVertical() { }

		public virtual void RotateCounterClockwise() { }

		public virtual void RotateClockwise() { }

		#endregion

		/// <summary>
		/// Resets font settings before each read so values from an earlier import do not carry
		/// over.
		/// </summary>
		void IXmlReaderPreProcess.InitializeReader(MlReader reader)
		{
			this.fontFamily = "Arial";
			this.fontSize = 12f;
			this.fontStyle = SKFontStyle.Normal;
		}

		/// <summary>
		/// Reads node info into the shape's propeties for draw mapping.
		/// </summary>
		/// <param name="reader">the mapping xml reader class</param>
		/// <param name="NodeName">node name</param>
		public virtual bool Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("ShapeBounds"))
			{
				// Here the read rectangle supplies both location and size, unlike the ShapeBounds
				// setter, which keeps Location; the path is rebuilt in post-processing.
				this.shapeBounds = reader.ReadAttributeRectangleValue(NodeName);
				this.bounds = new SKRectI(
				  this.shapeBounds.Location.X,
				  this.shapeBounds.Location.Y,
				  this.shapeBounds.Location.X + this.shapeBounds.Width,
				  this.shapeBounds.Location.Y + this.shapeBounds.Height);
			}
			else if (NodeName.Equals("Orientation"))
			{
				Orientation = reader.ReadClassData<ShapeOrientation>(NodeName);
			}
			else if (NodeName.Equals("Outline"))
			{
				Outline = reader.ReadClassData<ShapeOutline>(NodeName);
			}
			else if (NodeName.Equals("Fill"))
			{
				Fill = reader.ReadClassData<ShapeFill>(NodeName);
			}
			else if (NodeName.Equals("Text"))
			{
				Text = reader.ReadTextNodeValue(NodeName);
			}
			else if (NodeName.Equals("TextColor"))
			{
				this.TextColor = ParseData.ReadSKColorNodeValue(reader, NodeName);
			}
			else if (NodeName.Equals("FontFamily"))
			{
				this.fontFamily = reader.ReadTextNodeValue(NodeName) ?? this.fontFamily;
			}
			else if (NodeName.Equals("FontSize"))
			{
				// FontSize is only stored here; the font is built once reading ends.
				this.fontSize = reader.ReadFloatNodeValue(NodeName);
			}
			else if (NodeName.Equals("FontStyle"))
			{
				var fontFaceText = reader.ReadTextNodeValue(NodeName);

				if (fontFaceText != null)
				{
					// The style text is matched case-insensitively against SKFontStyle static
					// property names such as "Bold"; unknown names keep the previous style.
					var styleProperty = typeof(SKFontStyle).GetProperty(fontFaceText.Trim(),
						BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
					if (styleProperty?.GetValue(null) is SKFontStyle style)
					{
						this.fontStyle = style;
					}
				}
			}
			else if (NodeName.Equals("VerticalText"))
			{
				VerticalText = reader.ReadBooleanNodeValue(NodeName);
			}
			else // End of shape specific information
			{
				// Returning false reports that the node is not a shape property and was not
				// consumed.
				return false;
			}
			return true;
		}

		void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
		{
			// Path and text box are built from the imported bounds before the font is created from
			// the collected font settings.
			CreatePath();
			CreateTextBox();

			this.Font = new SKFont(SKTypeface.FromFamilyName(
				this.fontFamily,
				this.fontStyle), 
				this.fontSize,
						skewX: 0f) { ScaleX = 1.0f };

		}

		protected abstract void CreatePath();

		/// <summary>
		/// Creates the text box.
		/// </summary>
		protected virtual void CreateTextBox()
		{
			this.TextBox = new SKRect(Location.X, Location.Y, Location.X + shapeBounds.Width,
			  Location.Y + shapeBounds.Height);
		}
		/// <summary>
		/// Writes the shape to XML.
		/// </summary>
		/// <param name="writer">The writer.</param>
		public virtual void WriteXml(XmlWriter writer)
		{

		}

	}
}
