/*
 * Scales SkiaSharp bitmaps into new bitmaps that keep the source aspect ratio: ThumbnailImage
 * picks a target size under width and height limits, and ResizeImage fits the image into that box
 * and draws it onto a fresh transparent canvas.
 */
using SkiaSharp;


namespace EVRALIX.Draw {
    public static class Images {
        public static SKBitmap ThumbnailImage(SKBitmap FullsizeImage, int newWidth, int MaxHeight, bool OnlyResizeIfWider) {
            // Keeps the source width so narrow images are not enlarged.
            if (OnlyResizeIfWider && FullsizeImage.Width <= newWidth) {
                newWidth = FullsizeImage.Width;
            }

            // Integer math truncates; 1000x500 at width 240 gives height 120, while 500x1000 gives
            // 480, over a 180 limit, so the branch below yields 90x180.
            int newHeight = FullsizeImage.Height * newWidth / FullsizeImage.Width;
            if (newHeight > MaxHeight) {
                // Resize with height instead
                newWidth = FullsizeImage.Width * MaxHeight / FullsizeImage.Height;
                newHeight = MaxHeight;
            }

            return ResizeImage(FullsizeImage, newWidth, newHeight);
        }

        public static SKBitmap ResizeImage(SKBitmap imgToResize, SKSize size) {
            return ResizeImage(imgToResize, (int)size.Width, (int)size.Height);
        }

        public static SKBitmap ResizeImage(SKBitmap imgToResize, int width, int height) {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;

            float nPercent;
            float nPercentW = ((float)width / (float)sourceWidth);
            float nPercentH = ((float)height / (float)sourceHeight);

            // The smaller scale factor wins so both sides fit the box; the result can be narrower
            // or shorter than requested.
            if (nPercentH < nPercentW)
                nPercent = nPercentH;
            else
                nPercent = nPercentW;

            int destWidth = (int)(sourceWidth * nPercent);
            int destHeight = (int)(sourceHeight * nPercent);

            SKBitmap OutputImage = new SKBitmap(destWidth, destHeight, false);
            using (var canvas = new SKCanvas(OutputImage)) {
                canvas.Clear(SKColors.Transparent);
                canvas.DrawBitmap(imgToResize, new SKRect(0, 0, destWidth, destHeight));
            }
            return OutputImage;
        }

        public static SKBitmap ToStdThumbnail(this SKBitmap val) {
            return ThumbnailImage(val, 240, 180, false);
        }
    }
}
