/*
 * Counts pixels that are not near-white inside a rectangle of a captured frame, reading the locked
 * bitmap one row at a time.
 */
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Media.Imaging;

namespace DesignViewer.Tests.Controls;

/// <summary>
/// Reads the pixels of a captured frame (32-bit BGRA/RGBA, either way white is all 0xFF).
/// </summary>
internal static class FrameProbe
{
    public static int CountNonWhite(WriteableBitmap frame, PixelRect area)
    {
        using var buffer = frame.Lock();
        byte[] row = new byte[buffer.RowBytes];
        int count = 0;
        // Rows and columns are clamped to the bitmap, so parts of the area outside it add nothing
        // to the count.
        for (int y = Math.Max(0, area.Y); y < Math.Min(buffer.Size.Height, area.Bottom); y++)
        {
            // Each row starts at Address plus y times RowBytes, and the whole stride is copied
            // into the managed buffer.
            Marshal.Copy(buffer.Address + y * buffer.RowBytes, row, 0, buffer.RowBytes);
            for (int x = Math.Max(0, area.X); x < Math.Min(buffer.Size.Width, area.Right); x++)
            {
                int i = x * 4;
                // Only the first three bytes are tested and alpha is ignored. A pixel F5 F5 F5
                // counts as white, while EF FF FF counts as non-white.
                if (row[i] < 0xF0 || row[i + 1] < 0xF0 || row[i + 2] < 0xF0)
                    count++;
            }
        }
        return count;
    }
}
