using SkiaSharp;

namespace EVRALIX
{
    /// <summary>
    /// Colour helpers for SkiaSharp colours: inverse and alpha variants used by the EMF raster
    /// operations, and conversion to an Avalonia colour.
    /// </summary>
    public static class SKColorExtensions
    {
        /// <summary>
        /// The inverse colour (each of red, green and blue subtracted from 255) with the given alpha.
        /// </summary>
        public static SKColor Invert(this SKColor color, byte alpha)
        {
            return new SKColor((byte)(255 - color.Red), (byte)(255 - color.Green), (byte)(255 - color.Blue), alpha);
        }

        /// <summary>
        /// The same colour with the given alpha.
        /// </summary>
        public static SKColor AddAlpha(this SKColor color, byte alpha)
        {
            return color.WithAlpha(alpha);
        }

        public static Avalonia.Media.Color ToAvaloniaColor(this SKColor color)
        {
            return Avalonia.Media.Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
        }
    }
}
