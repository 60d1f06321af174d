/*
 * Holds a logical brush record (style, color, hatch) and turns it into a SkiaSharp fill paint. The
 * paint is installed as the current brush on an EMFImage. Render chooses a color source from the
 * brush style and hatch, reading the image's override, text and background colors. It then records
 * whether that brush may be replaced. Equality compares the three stored values.
 */
using System;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    public class LogBrush : IGDIObject, IEquatable<LogBrush>
    {
        public readonly static int size = 12;

        public BrushStyle Style { get; set; }
        public SKColor Color { get; set; }
        public EMRHatchStyle Hatch { get; set; }

        public LogBrush(BrushStyle Style, SKColor Color, EMRHatchStyle Hatch) 
        {
            this.Style = Style;
            this.Color = Color;
            this.Hatch = Hatch;
        }

        /// <summary>
        /// Fields are read in stream order: a 32-bit style, a color ref, then a 32-bit hatch.
        /// Reordering these reads would shift every following value.
        /// </summary>
        public LogBrush(EMFReader reader)
        {
            Style = (BrushStyle)reader.ReadInt32();
            Color = reader.ReadColorRef();
            Hatch = (EMRHatchStyle)reader.ReadInt32();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Every branch assigns a new fill paint, so CurrentBrush is always replaced. Hatch and
        /// pattern styles are drawn as flat color fills, not as patterns.
        /// </summary>
        public void Render(EMFImage emf)
        {
            bool immutable = false;
            SKPaint brush;

            switch (Style)
            {
                // The Style field MUST be one of the values specified in the following table. Behavior is as follows for each of the 
                // possible values:

                // A solid brush. 
                case BrushStyle.BS_SOLID:
                    // White means "no override" here. With FillOverrideColor white the brush's own
                    // Color is used; with an override of, say, red, red is used whatever Color
                    // holds.
                    SKColor color = emf.FillOverrideColor == SKColors.White ? Color : emf.FillOverrideColor;
                    brush = new SKPaint() { Color = color, Style = SKPaintStyle.Fill };
                    break;

                // The brush is transparent. Both the Color properties of this object and any other EMF logical objects that are 
                // created as part of this metafile and that reference this brush will be ignored.

                // This brush style can be used in EMF records like EMR_EXTCREATEPEN and EMR_EXTTEXTOUT.
                case BrushStyle.BS_NULL:
                    brush = new SKPaint() { Color = SKColors.Transparent, Style = SKPaintStyle.Fill };
                    // BS_NULL is the only style that marks the brush immutable; every other style
                    // leaves the flag false.
                    immutable = true;
                    break;

                // The fill pattern depends on the Hatch property.
                case BrushStyle.BS_HATCHED:

                    // The solid hatch values only pick a color source: the brush, the text or the
                    // background. The dithered values use the same sources at alpha 128, roughly
                    // half opacity. Any other hatch falls back to the brush color at alpha 128.
                    switch (Hatch)
                    {
                        case EMRHatchStyle.HS_SOLIDCLR:
                            brush = new SKPaint() { Color = Color, Style = SKPaintStyle.Fill };
                            break;
                        case EMRHatchStyle.HS_SOLIDTEXTCLR:
                            brush = new SKPaint() { Color = emf.TextColor, Style = SKPaintStyle.Fill };
                            break;
                        case EMRHatchStyle.HS_SOLIDBKCLR:
                            brush = new SKPaint() { Color = emf.BackgroundColor, Style = SKPaintStyle.Fill };
                            break;
                        case EMRHatchStyle.HS_DITHEREDCLR:
                            brush = new SKPaint() { Color = Color.WithAlpha(128), Style = SKPaintStyle.Fill };
                            break;
                        case EMRHatchStyle.HS_DITHEREDTEXTCLR:
                            brush = new SKPaint() { Color = emf.TextColor.WithAlpha(128), Style = SKPaintStyle.Fill };
                            break;
                        case EMRHatchStyle.HS_DITHEREDBKCLR:
                            brush = new SKPaint() { Color = emf.BackgroundColor.WithAlpha(128), Style = SKPaintStyle.Fill };
                            break;
                        default:
                            brush = new SKPaint() { Color = Color.WithAlpha(128), Style = SKPaintStyle.Fill };
                            break;
                    }

                    break;

                // Pattern and bitmap-based styles are approximated by a solid fill in Color; no
                // image is read or applied.
                case BrushStyle.BS_PATTERN:
                case BrushStyle.BS_INDEXED:
                case BrushStyle.BS_DIBPATTERN:
                case BrushStyle.BS_DIBPATTERNPT:
                    brush = new SKPaint() { Color = Color, Style = SKPaintStyle.Fill };
                    break;

                case BrushStyle.BS_PATTERN8X8:
                case BrushStyle.BS_DIBPATTERN8X8:
                case BrushStyle.BS_MONOPATTERN:
                    brush = new SKPaint() { Color = Color, Style = SKPaintStyle.Fill };
                    break;

                default:
                    brush = new SKPaint() { Color = Color, Style = SKPaintStyle.Fill };
                    break;
            }

            // This overwrites the previous brush reference and flag on the image.
            emf.CurrentBrush = brush;
            emf.brushIsImmutable = immutable;
        }

        public override string ToString()
        {
            return $"LogBrush = {Style}, {Color}, {Hatch}";
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is LogBrush other)
            {
                return Equals(other);
            }

            // Any object that is not a LogBrush, including null, goes to the base reference
            // comparison and compares unequal.
            return base.Equals(obj);
        }

        /// <summary>
        /// Value equality requires Style, Color and Hatch all to match; a null argument gives
        /// false.
        /// </summary>
        public bool Equals(LogBrush other)
        {
            if (other == null)
            {
                return false;
            }

            if (Style.Equals(other.Style))
                if (Color.Equals(other.Color))
                    return Hatch.Equals(other.Hatch);

            return false;
        }
    }
}
