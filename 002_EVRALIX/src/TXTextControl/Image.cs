/*
 * Plain data holder for a SkiaSharp bitmap that may be null, with its location and its size.
 */
using SkiaSharp;

namespace EVRALIX.TXTextControl
{
    public class Image
    {
        public SKBitmap? Bitmap { get; set; }
        public SKPoint Location { get; set; }
        public SKSize Size { get; set; }
    }
}
