using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;
using EVRALIX.Enums;
using EVRALIX.Xml;
using SkiaSharp;

namespace EVRALIX.Draw.Shapes
{
	/// <summary>
	/// Class that encapsulates on how a shape will get its fill
	/// </summary>
	public class ShapeFill : IXmlReader, IXmlReaderPreProcess, IXmlReaderPostProcessing
	{
		/// <summary>
		/// This list is static and shared by every ShapeFill, so colors gathered while reading one
		/// fill are only valid if fills are read one at a time.
		/// </summary>
		private static List<SKColor> tempColors = new List<SKColor>();

		#region Public Properties
		/// <summary>
		/// Gets or sets a bool indicating whether this fill
		/// is to be used during drawing
		/// </summary>
		/// <value>true= use this fill's colors, false= fill colors are not applied</value>
		public bool IsVisible { get; set; }

		/// <summary>
		/// Gets or sets the color array containing color information for any fill type
		/// </summary>
		/// <value>The colors.</value>
		public SKColor[] Colors { get; set; }

		/// <summary>
		/// Gets or sets part of the fill type is one of the bitmap fill types
		/// then the image will be stored in this property
		/// </summary>
		/// <value>The image.</value>
		public SKBitmap Image { get; set; }

		/// <summary>
		/// Gets or sets the type of the fill.
		/// </summary>
		/// <value>The type of the fill.</value>
		public FillType FillType { get; set; }
		#endregion

		#region Public Methods and Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ShapeFill"/> class.
		/// </summary>
		public ShapeFill()
		{
			IsVisible = true;
		}

		#region IShapeFill Members

		/// <summary>
		/// Fills the path.
		/// </summary>
		/// <param name="canvas">The canvas to which the shape will be drawn.</param>
		/// <param name="path">The graphics path used to define the shape</param>
		public void PaintPath(SKCanvas canvas, SKPath path)
		{
			// No colors means nothing is drawn, even for the texture fill, which uses only Image.
			if (path == null || canvas == null || Colors == null || Colors.Length == 0)
				return;

			if (this.IsVisible == false)
				return;

			switch (FillType)
			{
				case FillType.Solid:
					using (var paint = new SKPaint(){ 
						Color = this.Colors[0],
						Style = SKPaintStyle.Fill
					})
					{
						canvas.DrawPath(path, paint);
					}
					break;
				// Gradient fills read Colors[0] and Colors[1], so they need at least two colors or
				// indexing throws.
				case FillType.HorzontalGradient:
					using (var paint = new SKPaint()
					{ 
						Shader = SKShader.CreateLinearGradient(
							new SKPoint(path.Bounds.Left, path.Bounds.MidY),
							new SKPoint(path.Bounds.Right, path.Bounds.MidY),
							colors: new SKColor[] { this.Colors[0], this.Colors[1] },
							colorPos: null,
							mode: SKShaderTileMode.Clamp)
					})
					{
						canvas.DrawPath(path, paint);
					}
					break;
				case FillType.VerticalGradient:
					using (var paint = new SKPaint()
					{
						Shader = SKShader.CreateLinearGradient(
							new SKPoint(path.Bounds.MidX, path.Bounds.Top),
							new SKPoint(path.Bounds.MidX, path.Bounds.Bottom),
							colors: new SKColor[] { this.Colors[0], this.Colors[1] },
							colorPos: null,
							mode: SKShaderTileMode.Clamp)
					})
					{
						canvas.DrawPath(path, paint);
					}
					break;
				case FillType.ForwardDiagonalGradient:
					using (var paint = new SKPaint()
					{
						Shader = SKShader.CreateLinearGradient(
							new SKPoint(path.Bounds.Left, path.Bounds.Top),
							new SKPoint(path.Bounds.Right, path.Bounds.Bottom),
							colors: new SKColor[] { this.Colors[0], this.Colors[1] },
							colorPos: null,
							mode: SKShaderTileMode.Clamp)
					})
					{
						canvas.DrawPath(path, paint);
					}
					break;
				case FillType.BackwardDiagonalGradient:
					using (var paint = new SKPaint()
					{
						Shader = SKShader.CreateLinearGradient(
							new SKPoint(path.Bounds.Right, path.Bounds.Top),
							new SKPoint(path.Bounds.Left, path.Bounds.Bottom),
							colors: new SKColor[] { this.Colors[0], this.Colors[1] },
							colorPos: null,
							mode: SKShaderTileMode.Clamp)
					})
					{
						canvas.DrawPath(path, paint);
					}
					break;
				// Image is tiled with clamped edges from the canvas origin, not stretched to the
				// path bounds.
				case FillType.TextureGradient:
					using (var paint = new SKPaint()
					{
						Shader = SKShader.CreateBitmap(
							Image,
							SKShaderTileMode.Clamp, SKShaderTileMode.Clamp)
					})
					{
						canvas.DrawPath(path, paint);
					}
					break;
			}
		}
		#endregion
		#endregion

		#region IXmlReader Members

		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("IsVisible"))
			{
				this.IsVisible = reader.ReadBooleanNodeValue(NodeName);
			}
			else if (NodeName.Equals("Color"))
			{
				// Colors pile up in read order; the first becomes Colors[0].
				tempColors.Add(ParseData.ReadSKColorNodeValue(reader, NodeName));
			}
			else if (NodeName.Equals("FillType"))
			{
				string s = reader.ReadTextNodeValue(NodeName);
				if(!string.IsNullOrWhiteSpace(s))
				{
					this.FillType = FillTypeClass.ParseString(s);
				}
			}
			else if (NodeName.Equals("Image"))
			{
				string v = reader.ReadTextNodeValue(NodeName);
				if (!string.IsNullOrWhiteSpace(v))
				{
					this.Image = SKBitmap.Decode(v);
				}
			}
			else
			{
				return false;
			}
			return true;
		}
		#endregion

		void IXmlReaderPreProcess.InitializeReader(MlReader reader)
		{
			// Starts a fresh list for each fill read, dropping colors left by an earlier one.
			tempColors = new List<SKColor>();
		}

		void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
		{
			if (tempColors == null)
				return;
			switch(this.FillType)
			{
				case FillType.Solid:
					if(tempColors.Count == 0)
					{
						tempColors.Add(SKColors.White);
					}
					break;
				case FillType.BackwardDiagonalGradient:
				case FillType.ForwardDiagonalGradient:
				case FillType.HorzontalGradient:
				case FillType.VerticalGradient:
					// A linear gradient with fewer than two colors falls back to a solid fill,
					// using white when no color was read.
					if (tempColors.Count < 2)
					{
						this.FillType = FillType.Solid;
						if (tempColors.Count == 0)
						{
							tempColors.Add(SKColors.White);
						}
					}
					break;
				case FillType.TextureGradient:
					// A texture fill without an image falls back to a solid fill, using white
					// when no color was read.
					if(this.Image == null)
					{
						this.FillType = FillType.Solid;
						if (tempColors.Count == 0)
						{
							tempColors.Add(SKColors.White);
						}
					}
					break;
			}
			// Colors are copied out and the shared list is cleared for the next fill.
			this.Colors = tempColors.ToArray();
			tempColors.Clear();
		}
	}
}
