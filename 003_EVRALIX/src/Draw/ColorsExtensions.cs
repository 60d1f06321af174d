using SkiaSharp;

namespace EVRALIX.Draw
{
    /// <summary>
    /// Conversions of <see cref="Colors"/> values and of SKColor to and from the text the project
    /// files store ("#AARRGGBB").
    /// </summary>
    public static class ColorsExtensions
    {
        public static SKColor ToSKColor(this Colors color)
        {
            return new SKColor((uint)color);
        }

        public static Avalonia.Media.Color ToColor(this Colors color)
        {
            return Avalonia.Media.Color.FromUInt32((uint)color);
        }

        /// <summary>
        /// Writes the color as "#AARRGGBB", the form ParseXmlStringToSKColor reads back.
        /// </summary>
        public static string ToXmlString(this SKColor color)
        {
            return $"#{color.Alpha:X2}{color.Red:X2}{color.Green:X2}{color.Blue:X2}";
        }

        /// <summary>
        /// Reads "#AARRGGBB" (or the shorter hex forms) or a name of <see cref="Colors"/>; any
        /// other text gives black.
        /// </summary>
        public static SKColor ParseXmlStringToSKColor(this string value)
        {
            string s = value?.Trim() ?? string.Empty;
            if (SKColor.TryParse(s, out SKColor color))
            {
                return color;
            }
            if (s.Length > 0 && !char.IsDigit(s[0]) && Enum.TryParse(s, true, out Colors named))
            {
                return named.ToSKColor();
            }
            return SKColors.Black;
        }

        /// <summary>
        /// The color with red, green and blue reduced by the given percentage (50 halves them);
        /// alpha is kept.
        /// </summary>
        public static SKColor Darken(this SKColor color, int percent)
        {
            float factor = Math.Clamp(100 - percent, 0, 100) / 100f;
            return new SKColor((byte)(color.Red * factor), (byte)(color.Green * factor), (byte)(color.Blue * factor), color.Alpha);
        }

        /// <summary>
        /// Brightness of the color from 0 (black) to 255 (white), weighted as the eye sees it.
        /// </summary>
        public static int GrayShade(SKColor color)
        {
            return (color.Red * 299 + color.Green * 587 + color.Blue * 114) / 1000;
        }
    }
}
