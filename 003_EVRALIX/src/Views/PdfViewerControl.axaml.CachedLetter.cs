/*
 * Pairs a Character string, empty rather than null by default, with its SKRect CanvasRect and PdfY
 * value.
 */
using Avalonia;
using SkiaSharp;

namespace EVRALIX.Views
{
    internal class CachedLetter
    {
        public SKRect CanvasRect { get; set; }
        public double PdfY { get; set; }
        public string Character { get; set; } = string.Empty;
    }
}
