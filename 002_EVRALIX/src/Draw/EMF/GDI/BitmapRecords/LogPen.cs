/*
 * Reads a logical pen record and turns it into a SkiaSharp stroke paint on the EMFImage. The
 * paint's color, width, dash pattern, cap and join are all derived from the PenStyle flags. A null
 * pen style clears the current pen instead of creating a paint.
 */
using System;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    public class LogPen : IGDIObject, IEquatable<LogPen>
    {
        public PenStyle Style { get; set; }
        public int Width { get; set; }
        public SKColor Color { get; set; }

        public LogPen(PenStyle Style, int Width, SKColor Color)
        {
            this.Style = Style;
            this.Width = Width;
            this.Color = Color;
        }

        public LogPen(EMFReader reader)
        {
            Style = (PenStyle)reader.ReadInt32();
            Width = reader.ReadInt32();
            // The 32-bit value between width and color is read and discarded, so that the color is
            // read from its own position.
            reader.ReadInt32();
            Color = reader.ReadColorRef();
        }

        /// <summary>
        /// True only when every bit of the given flag value is set in Style.
        /// </summary>
        public bool HasPenStyle(PenStyle style)
        {
            return (Style & style) == style;
        }


        public void Render(EMFImage emf)
        {
            SKPaint pen;

            // An exact PS_NULL leaves CurrentPen null, so later outline drawing has no pen to use.
            if (Style == PenStyle.PS_NULL)
            {
                pen = null;
            }
            else
            {
                // When BlackBorder is set on the image, it overrides the pen's own color.
                SKColor color = emf.BlackBorder ? SKColors.Black : Color;
                float width;

                // Geometric pens use the stored width in logical units. Cosmetic pens use 1 ×
                // ImageScale, so an ImageScale of 2 gives width 2. Math.Abs below turns a negative
                // width positive.
                if ((Style & PenStyle.PS_GEOMETRIC) == PenStyle.PS_GEOMETRIC)
                    width = this.Width;
                else
                    width = 1 * emf.ImageScale;

                pen = new SKPaint() { Color = color, Style = SKPaintStyle.Stroke, StrokeWidth = Math.Abs(width), IsAntialias = true };

                // This is an exact comparison, so a solid line carrying any extra flag bits takes
                // the else branch. There it gets no dash, but its cap and join come from the
                // flags.
                if (Style == PenStyle.PS_SOLID)
                {
                    pen.StrokeCap = SKStrokeCap.Round;
                    pen.StrokeJoin = SKStrokeJoin.Round;
                }
                else
                {
                    // Clears the geometric, end-cap and join bits so that only the line style is
                    // compared. For example, PS_GEOMETRIC | PS_DASH reduces to PS_DASH and gets
                    // the 6-on, 3-off dash.
                    PenStyle lineStyle = Style & ~(PenStyle.PS_GEOMETRIC | PenStyle.PS_ENDCAP_SQUARE | PenStyle.PS_ENDCAP_FLAT | PenStyle.PS_JOIN_BEVEL | PenStyle.PS_JOIN_MITER);
                    if (lineStyle == PenStyle.PS_DASH)
                    {
                        // Dash intervals are fixed canvas lengths and do not scale with the stroke
                        // width.
                        pen.PathEffect = SKPathEffect.CreateDash(new float[] { 6, 3 }, 0);
                    }
                    else if (lineStyle == PenStyle.PS_DOT)
                    {
                        pen.PathEffect = SKPathEffect.CreateDash(new float[] { 2, 2 }, 0);
                    }
                    else if (lineStyle == PenStyle.PS_DASHDOT)
                    {
                        pen.PathEffect = SKPathEffect.CreateDash(new float[] { 6, 3, 2, 3 }, 0);
                    }
                    else if (lineStyle == PenStyle.PS_DASHDOTDOT)
                    {
                        pen.PathEffect = SKPathEffect.CreateDash(new float[] { 6, 3, 2, 3, 2, 3 }, 0);
                    }

                    // Square caps take precedence over flat caps, and round is the default; the
                    // joins below follow the same pattern.
                    if (HasPenStyle(PenStyle.PS_ENDCAP_SQUARE))
                    {
                        pen.StrokeCap = SKStrokeCap.Square;
                    }
                    else if (HasPenStyle(PenStyle.PS_ENDCAP_FLAT))
                    {
                        pen.StrokeCap = SKStrokeCap.Butt;
                    }
                    else
                    {
                        pen.StrokeCap = SKStrokeCap.Round;
                    }

                    if (HasPenStyle(PenStyle.PS_JOIN_BEVEL))
                    {
                        pen.StrokeJoin = SKStrokeJoin.Bevel;
                    }
                    else if (HasPenStyle(PenStyle.PS_JOIN_MITER))
                    {
                        pen.StrokeJoin = SKStrokeJoin.Miter;
                    }
                    else
                    {
                        pen.StrokeJoin = SKStrokeJoin.Round;
                    }

                }

            }
                
            emf.CurrentPen = pen;
            // The pen is never marked immutable here.
            emf.penIsImmutable = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public override string ToString()
        {
            return $"LogPen = {Color}, {Style}, {Width}";
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is LogPen other)
            {
                return Equals(other);
            }

            return base.Equals(obj);
        }

        public bool Equals(LogPen other)
        {
            if (other == null)
            {
                return false;
            }

            if (Style.Equals(other.Style))
                if (Width.Equals(other.Width))
                    return Color.Equals(other.Color);

            return false;
        }

    }
}
