using System;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI.BitmapRecords;

/// <summary>
/// Represents a DIBPatternBrush object that defines a brush that has the pattern specified by a DIB.
/// Logical object, may be created and stored, or used once and discarded. [MS-EMF 2.2.30]
/// </summary>
public class DibPatternBrush : IGDIObject, IDisposable, IEquatable<DibPatternBrush>
{
	/// <summary>
	/// Enum. Must be set to Palette if the DIB is compressed and when the brush is used by an object that does not allow compressed DIBs to be used, [MS-EMF 2.1.9]
	/// </summary>
	public DIBColors Usage { get; set; }
	public SKBitmap Bitmap { get; set; }
	public int Size { get; set; }

	public DibPatternBrush(EMFReader reader, int Length, ref int BytesRead)
	{
		int InitialOffset = BytesRead;

		Usage = (DIBColors)reader.ReadInt32();
		int OffsetBmiSrc = reader.ReadInt32();
		int CbBmiSrc = reader.ReadInt32();
		int OffsetBitsSrc = reader.ReadInt32();
		int CbBitsSrc = reader.ReadInt32();
		// Five 4-byte fields were just read, so 5 × 4 = 20 bytes.
		BytesRead += 20;

		Bitmap = EMFImageLoader.GetImage(reader, OffsetBmiSrc, CbBmiSrc, OffsetBitsSrc, CbBitsSrc, Length, ref BytesRead);

		// Bytes consumed by this record, including whatever GetImage advanced BytesRead by.
		Size = BytesRead - InitialOffset;
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		Bitmap?.Dispose();
		// Clearing the reference makes a second Dispose call do nothing.
		Bitmap = null;
	}

	public void Render(EMFImage emf)
	{
		emf.CurrentBrush = new SKPaint()
		{
			Shader = SKShader.CreateBitmap(Bitmap, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat)
		};
		emf.brushIsImmutable = false;
	}

	public override string ToString() => "DIB Pattern Brush";

	public override int GetHashCode() => base.GetHashCode();

	public override bool Equals(object obj)
	{
		if (obj is DibPatternBrush brush)
			return Equals(brush);
		return base.Equals(obj);
	}

	public bool Equals(DibPatternBrush other)
	{
		if (other == null) return false;
		bool equal = Usage.Equals(other.Usage);
		// Two brushes with no bitmap compare equal when their Usage matches.
		if (equal && Bitmap == null && other.Bitmap != null) equal = false;
		if (equal && Bitmap != null && other.Bitmap == null) equal = false;
		if (equal && Bitmap != null && other.Bitmap != null)
		{
			equal = Bitmap.ColorType.Equals(other.Bitmap.ColorType);
			equal &= Bitmap.Width == other.Bitmap.Width && Bitmap.Height == other.Bitmap.Height;
			if (equal)
			{
				// Stops at the first differing pixel; the worst case makes width × height GetPixel
				// calls on each bitmap.
				for (int x = 0; x < Bitmap.Width && equal; x++)
				{
					for (int y = 0; y < Bitmap.Height; y++)
					{
						if (!Bitmap.GetPixel(x, y).Equals(other.Bitmap.GetPixel(x, y)))
						{
							equal = false;
							break;
						}
					}
				}
			}
		}
		return equal;
	}
}
