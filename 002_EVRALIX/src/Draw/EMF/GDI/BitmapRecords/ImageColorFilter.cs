/*
 * Base for color filters, where subclasses map one packed 32-bit color to another and supply a
 * color matrix.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    public abstract class ImageColorFilter
    {
        public abstract uint FilterRGB(uint RGB);

        public SKBitmap FilterBitmap(SKBitmap original)
        {
            // Builds a new bitmap of the same size and passes every pixel of the original through
            // FilterRGB. The original is only read, and the cost grows with the pixel count.
            SKBitmap Image = new SKBitmap(original.Width, original.Height, false);

            for (int x = 0; x < original.Width; x++)
            {
                for (int y = 0; y < original.Height; y++)
                {
                    uint PushPixel = (uint)original.GetPixel(x, y);
                    SKColor FilteredPixel = new SKColor(this.FilterRGB(PushPixel));
                    Image.SetPixel(x, y, FilteredPixel);
                }
            }

            return Image;
        }


        public abstract float[] GetColorMatrix();

    }
}
