using System;
using System.Drawing;
using System.IO;
using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
	/// <summary>
	/// EMR_EXTSELECTCLIPRGN Record
	/// https://msdn.microsoft.com/en-us/library/cc231211.aspx
	/// </summary>
	public class EMR_ExtSelectClipRgn : EMFRecord
	{
		/// <summary>
		/// Gets the type of EMF record.
		/// </summary>
		/// <value>
		/// The type of the record.
		/// </value>
		public override RecordType RecordType => RecordType.EMR_EXTSELECTCLIPRGN;

		/// <summary>
		/// Gets or sets the mode used to combine the clipping region in rgnData with the current clipping region.
		/// </summary>
		public RegionMode RegionMode { get; set; }

		/// <summary>
		/// Gets or sets the bounds of the region.
		/// </summary>
		public SKRectI RegionBounds { get; set; }

		/// <summary>
		/// True if RGN data not included
		/// </summary>
		public bool SetToDefault { get; set; }

		/// <summary>
		/// Gets or sets rectangles that make up the region to use for clipping.
		/// </summary>
		public SKRectI[] Rectangles { get; set; } = Array.Empty<SKRectI>();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <param name="Length">The length.</param>
		public EMR_ExtSelectClipRgn(EMFReader reader, int Length)
		{
			// Read cbRgnData to know how much region data follows
			int cbRgnData = reader.ReadInt32();

			// Read the region mode
			this.RegionMode = (RegionMode)reader.ReadInt32();
			// A COPY record with no region data resets clipping; otherwise its region data is
			// parsed below.
			this.SetToDefault = this.RegionMode == RegionMode.COPY && cbRgnData <= 0;

			// Record header (8) + cbRgnData (4) + RegionMode (4)
			int bytesRead = 16;

			// A cbRgnData of zero or less means there is no region block; only the fixed 16 bytes
			// count as read.
			if (cbRgnData > 0)
			{
				// Read the region data block
				byte[] rgnData = reader.ReadBytes(cbRgnData);
				// bytesRead must include the region block so the final skip lands exactly on the
				// next record. For example, Length 64 and cbRgnData 48 give 16 + 48 = 64, so
				// nothing is skipped.
				bytesRead += cbRgnData;

				if (!this.SetToDefault)
				{
					// If parsing throws, Rectangles stays as it was (empty unless set earlier), so
					// Render returns without touching the clip.
					try
					{
						ParseRegionData(rgnData);
					}
					catch
					{
						// Region parsing failed - clipping will be skipped at render time
					}
				}
			}

			// Skip any remaining bytes
			if (bytesRead < Length)
			{
				// Skips padding after the region block. If bytesRead already reaches Length,
				// nothing more is read.
				reader.ReadBytes(Length - bytesRead);
			}
		}

		/// <summary>
		/// Parses a serialized Windows GDI region into its constituent rectangles.
		/// </summary>
		/// <param name="data">Raw bytes starting at Length field</param>
		private void ParseRegionData(byte[] data)
		{
			// Fewer than 32 bytes cannot hold the header plus the bounding box, so Rectangles
			// keeps its empty default.
			if (data == null || data.Length < 32)  // Minimum: 16 header + 16 bounds
			{
				return;
			}

			using (var ms = new System.IO.MemoryStream(data))
			using (var br = new System.IO.BinaryReader(ms))
			{
				// RGNDATAHEADER
				uint rdhSize = br.ReadUInt32();    // Must be 32
				// These header fields are read only to advance the stream; their values are never
				// checked.
				uint rdhType = br.ReadUInt32();    // Must be RDH_RECTANGLES (1)
				uint rdhCount = br.ReadUInt32();   // Number of rectangles
				uint rdhRgnSize = br.ReadUInt32(); // Buffer size hint

				// Bounding Box
				int bLeft = br.ReadInt32();
				int bTop = br.ReadInt32();
				int bRight = br.ReadInt32();
				int bBottom = br.ReadInt32();

				// The bounds are taken as written and are not checked against the rectangles that
				// follow.
				this.RegionBounds = new SKRectI(bLeft, bTop, bRight, bBottom);

				// Read rectangles
				var rects = new System.Collections.Generic.List<SKRectI>((int)Math.Min(rdhCount, (uint)((data.Length - 32) / 16)));
				for (int i = 0; i < rdhCount; i++)
				{
					// Stops when rdhCount claims more rectangles than the buffer holds; a trailing
					// partial rectangle is dropped.
					if (ms.Position + 16 > ms.Length)
					{
						break;
					}

					int rLeft = br.ReadInt32();
					int rTop = br.ReadInt32();
					int rRight = br.ReadInt32();
					int rBottom = br.ReadInt32();

					rects.Add(new SKRectI(rLeft, rTop, rRight, rBottom));
				}

				this.Rectangles = rects.ToArray();
			}
		}

		/// <summary>
		/// renders this instance using the specified EMF image
		/// </summary>
		/// <param name="emf">The EMF image.</param>
		public override void Render(EMFImage emf)
		{
			if (emf.Canvas == null)
			{
				return;
			}

			// COPY with no region resets clipping, widening it back from any earlier narrower clip.
			if (this.SetToDefault)
			{
				emf.ResetClip();
				return;
			}

			// When nothing was parsed, the clip is left unchanged.
			if (Rectangles == null || Rectangles.Length == 0)
			{
				return;
			}

			// Build a region from the rectangles
			using (var region = new SKRegion())
			{
				region.SetRect(RegionBounds);

				using (var clipRegion = new SKRegion())
				{
					// Combine all rectangles into a single region
					SKClipOperation clipOp;
					// The clip area is the union of every parsed rectangle.
					if (Rectangles.Length == 1)
					{
						clipRegion.SetRect(Rectangles[0]);
					}
					else
					{
						clipRegion.SetRect(Rectangles[0]);
						for (int i = 1; i < Rectangles.Length; i++)
						{
							using (var r2 = new SKRegion())
							{
								r2.SetRect(Rectangles[i]);
								clipRegion.Op(r2, SKRegionOperation.Union);
							}
						}
					}

					clipOp = SKClipOperation.Intersect;
					// Only DIFF subtracts. AND, OR, XOR and any unlisted mode all intersect with
					// the union.
					switch (this.RegionMode)
					{
						case RegionMode.AND:
							clipOp = SKClipOperation.Intersect;
							break;
						case RegionMode.OR:
							// Skia doesn't support "Union" clip - use Intersect as approximation
							clipOp = SKClipOperation.Intersect;
							break;
						case RegionMode.XOR:
							clipOp = SKClipOperation.Intersect;
							break;
						case RegionMode.DIFF:
							clipOp = SKClipOperation.Difference;
							break;
					}

					// COPY replaces the clip, so the earlier one is taken back before the region is
					// intersected.
					if (this.RegionMode == RegionMode.COPY) emf.ResetClip();

					// The rectangles are in metafile device units, which InitialTransform maps onto
					// the canvas, so the clip is applied under that matrix and the current one put
					// back.
					SKMatrix current = emf.Canvas.TotalMatrix;
					emf.Canvas.SetMatrix(emf.InitialTransform);
					using (SKPath clipPath = clipRegion.GetBoundaryPath())
					{
						emf.Canvas.ClipPath(clipPath, clipOp);
					}
					emf.Canvas.SetMatrix(current);
				}
			}
		}

		/// <summary>
		/// Returns a <see cref="string" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="string" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// SetToDefault overrides this label below.
			string text = "Exclude Selected Clipping Region = " + this.RegionMode.ToString();

			if (this.SetToDefault)
				text = "Reset Clipping Region";

			return text;
		}
	}
}
