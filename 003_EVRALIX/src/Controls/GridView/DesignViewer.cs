using System.Reflection;

using EVRALIX.Enums;

namespace EVRALIX.Controls.GridView
{
    /// <summary>
    /// This class represents an item of a drop-down list with a colour swatch.
    /// </summary>
    public class DropDownItem
    {
        private string value;
        private SkiaSharp.SKBitmap? img;

        /// <summary>
        /// Gets or sets the text value of the element.
        /// </summary>
        public string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Gets or sets the image dispayed in front of the text.
        /// </summary>
        public SkiaSharp.SKBitmap? Image
        {
            get
            {
                return this.img;
            }
            set
            {
                this.img = value;
            }
        }

        public DropDownItem() : this("")
        {
        }

        public DropDownItem(string val)
        {
            this.value = val;

            // The 16x16 swatch is filled with the colour parsed from val, so val must be a colour
            // string SKColor.Parse accepts, or the empty string used by the default constructor,
            // which leaves the swatch transparent.
            this.img = new SkiaSharp.SKBitmap(16, 16, false);

            SkiaSharp.SKCanvas canvas = new(this.img);

            using (SkiaSharp.SKPaint paint = new())
            {
                paint.Style = SkiaSharp.SKPaintStyle.Fill;
                paint.Color = val.Length == 0 ? SkiaSharp.SKColors.Empty : SkiaSharp.SKColor.Parse(val);

                canvas.DrawRect(new SkiaSharp.SKRect(0, 0, img.Width, img.Height), paint);
            }

            // Draws a 1-pixel white border over the fill so dark swatches stay visible against the
            // list background.
            using (SkiaSharp.SKPaint paint = new())
            {
                paint.Style = SkiaSharp.SKPaintStyle.Stroke;
                paint.Color = SkiaSharp.SKColors.White;
                paint.StrokeWidth = 1;

                canvas.DrawRect(new SkiaSharp.SKRect(0, 0, img.Width, img.Height), paint);
            }
        }

        public override string ToString()
        {
            return this.value;
        }
    }

    /// <summary>
    /// This class contains extension methods for GridContentsType.
    /// </summary>
    public static class DesignViewerExtensions
    {
        /// <summary>
        /// Returns the display string for the enumeration.
        /// </summary>
        public static string ToDisplayString(this GridContentsType val)
        {
            // Returns the DisplayValue attribute text for the enum member, or empty when the
            // member has none.
            FieldInfo? fi = val.GetType().GetField(val.ToString());

            if (fi == null)
                return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
 
            if (attributes.Length > 0)
                return attributes[0].DisplayValue;
            else
                return string.Empty;
        }
    }
}
