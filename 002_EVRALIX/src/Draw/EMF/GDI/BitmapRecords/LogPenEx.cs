/*
 * Reads an extended pen record and turns it into a SkiaSharp stroke paint on the EMFImage. A brush
 * style and hatch color the paint, optionally with a tiled pattern bitmap, while the PenStyle
 * flags choose the dash, cap and join. Render applies these in a fixed order in which later path
 * effects replace earlier ones. The pattern bitmap is owned and disposed by this object.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    public class LogPenEx : IGDIObject, IEquatable<LogPenEx>
    {
        public PenStyle Style { get; set; }
        public int Width { get; set; }
        public BrushStyle BrushStyle { get; set; }
        public SKColor Color { get; set; }
        public ColorUsage ColorUsage { get; set; }
        public EMRHatchStyle BrushHatch { get; set; }
        public float[] DashPattern { get; set; }
        public SKBitmap PatternImage { get; set; }

        /// <summary>
        /// Starts at 12 and is replaced by the reader constructor with the size computed from the
        /// dash entries.
        /// </summary>
        public int size = 12;

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is LogPenEx other)
            {
                return Equals(other);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Equality compares all scalar fields, then requires PatternImage and DashPattern each to
        /// be null on both sides or set on both sides. Set dash arrays must match element by
        /// element.
        /// </summary>
        public bool Equals(LogPenEx other)
        {
            if (other == null)
            {
                return false;
            }

            bool equal = Style.Equals(other.Style) && 
                Width.Equals(other.Width) && 
                BrushStyle.Equals(other.BrushStyle) &&
                Color.Equals(other.Color) &&
                ColorUsage.Equals(other.ColorUsage) &&
                BrushHatch.Equals(other.BrushHatch);

            // Together with the next line, this fails whenever exactly one side is null. For
            // example, this pen null and the other set gives false on the next line.
            equal &= PatternImage != null || other.PatternImage == null;
            equal &= PatternImage == null || other.PatternImage != null;
            if (PatternImage != null && other.PatternImage != null)
                equal &= PatternImage.Equals(other.PatternImage);

            equal &= DashPattern != null || other.DashPattern == null;
            equal &= DashPattern == null || other.DashPattern != null;
            if (DashPattern != null && other.DashPattern != null)
            {
                // A length mismatch makes equal false, and the element loop is skipped.
                equal &= DashPattern.Length.Equals(other.DashPattern.Length);
                if (equal)
                {
                    int n = DashPattern.Length;
                    for (int i = 0; i < n; i++)
                    {
                        if (!DashPattern[i].Equals(other.DashPattern[i]))
                        {
                            equal = false;
                            break;
                        }
                    }
                }
            }

            return equal;
        }

        public LogPenEx(PenStyle Style, int Width, SKColor Color)
        {
            this.Style = Style;
            this.Width = Width;
            this.Color = Color;
        }

        /// <summary>
        /// The slot after the brush style is read according to that style. Solid and hatched
        /// brushes read a color, a null brush skips 4 bytes, and every other style reads ColorUsage
        /// there.
        /// </summary>
        public LogPenEx(EMFReader reader)
        {
            Style = (PenStyle)reader.ReadInt32();
            Width = reader.ReadInt32();
            BrushStyle = (BrushStyle)reader.ReadInt32();
            if (BrushStyle == BrushStyle.BS_SOLID || BrushStyle == BrushStyle.BS_HATCHED)
            {
                Color = reader.ReadColorRef();
            }
            else if (BrushStyle == BrushStyle.BS_NULL)
            {
                reader.ReadBytes(4);
            }
            else
            {
                ColorUsage = (ColorUsage)reader.ReadInt32();
            }
            BrushHatch = (EMRHatchStyle)reader.ReadInt32();

            // A count of zero or less skips the loop and gives an empty DashPattern.
            int numStyleEntries = reader.ReadInt32();

            // Entries are collected as they are read, so storage grows only with the data actually present.
            List<float> entries = new List<float>();
            for (int i = 0; i < numStyleEntries; i++)
            {
                entries.Add((float)reader.ReadInt32());
            }
            DashPattern = entries.ToArray();

            // Each dash entry adds 4 bytes to a base of 24, so 2 entries give 32.
            size = 24 + DashPattern.Length * 4;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // PatternImage is disposed and cleared, so this pen owns the bitmap assigned to it.
            PatternImage?.Dispose();
            PatternImage = null;
        }

        public void Render(EMFImage emf)
        {
            bool immutable = false;

            SKPaint brush;
            if (Style == PenStyle.PS_NULL)
            {
                brush = null;
            }
            else
            {
                SKColor color = emf.BlackBorder ? SKColors.Black : Color;
                float width;

                // Same width rule as LogPen: geometric pens use Width, cosmetic pens use 1 ×
                // ImageScale.
                if ((Style & PenStyle.PS_GEOMETRIC) == PenStyle.PS_GEOMETRIC)
                    width = this.Width;
                else
                    width = 1 * emf.ImageScale;

                // Keeps the stroke at least one device unit wide under the current canvas
                // transform. With ScaleX 0.25 the minimum width is 4, which renders at 4 × 0.25 =
                // 1.
                if (width < 1 / Math.Abs(emf.Canvas.TotalMatrix.ScaleX))
                {
                    width = 1 / Math.Abs(emf.Canvas.TotalMatrix.ScaleX);
                }

                brush = new SKPaint() { Color = color, Style = SKPaintStyle.Stroke, StrokeWidth = Math.Abs(width), IsAntialias = true };
            }

            // A null pen clears CurrentPen and returns before any dash, cap or join work.
            if (brush == null)
            {
                emf.CurrentPen = null;
                emf.penIsImmutable = false;
                return;
            }

            switch (BrushStyle)
            {
                case BrushStyle.BS_HATCHED:
                    // The solid hatch values recolor the stroke from the pen, text or background
                    // color. Any other hatch keeps the BlackBorder rule.
                    switch (BrushHatch)
                    {
                        case EMRHatchStyle.HS_SOLIDCLR:
                            brush.Color = Color;
                            break;
                        case EMRHatchStyle.HS_SOLIDTEXTCLR:
                            brush.Color = emf.TextColor;
                            break;
                        case EMRHatchStyle.HS_SOLIDBKCLR:
                            brush.Color = emf.BackgroundColor;
                            break;
                        default:
                            brush.Color = emf.BlackBorder ? SKColors.Black : Color;
                            break;
                    }
                    break;
                case BrushStyle.BS_PATTERN:
                case BrushStyle.BS_INDEXED:
                case BrushStyle.BS_DIBPATTERN:
                case BrushStyle.BS_DIBPATTERNPT:
                case BrushStyle.BS_PATTERN8X8:
                case BrushStyle.BS_DIBPATTERN8X8:
                case BrushStyle.BS_MONOPATTERN:
                    // A shader is added only if a pattern bitmap is present; otherwise the stroke
                    // stays a plain color.
                    if (PatternImage != null)
                        brush.Shader = SKShader.CreateBitmap(PatternImage, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat);
                    break;

                case BrushStyle.BS_SOLID:
                case BrushStyle.BS_NULL:
                    break;
            }

            // These checks compare the low four style bits exactly, so flag bits such as geometric
            // or cap bits do not stop a dash from matching.
            if (HasBasePenStyle(PenStyle.PS_DASH))
            {
                brush.PathEffect = SKPathEffect.CreateDash(new float[] { 6, 3 }, 0);
            }
            else if (HasBasePenStyle(PenStyle.PS_DOT))
            {
                brush.PathEffect = SKPathEffect.CreateDash(new float[] { 2, 2 }, 0);
            }
            else if (HasBasePenStyle(PenStyle.PS_DASHDOT))
            {
                brush.PathEffect = SKPathEffect.CreateDash(new float[] { 6, 3, 2, 3 }, 0);
            }
            else if (HasBasePenStyle(PenStyle.PS_DASHDOTDOT))
            {
                brush.PathEffect = SKPathEffect.CreateDash(new float[] { 6, 3, 2, 3, 2, 3 }, 0);
            }

            // An exact PS_NULL already returned above, so this catches null-line styles carrying
            // extra flags and makes their stroke transparent.
            if (HasBasePenStyle(PenStyle.PS_NULL))
            {
                brush.Color = SKColors.Transparent;
            }

            // A user style replaces any dash chosen above, using the stored DashPattern values
            // directly as intervals.
            if (HasPenStyle(PenStyle.PS_USERSTYLE) && DashPattern != null && DashPattern.Length > 0)
            {
                brush.PathEffect = SKPathEffect.CreateDash(DashPattern, 0);
            }

            // Applied last among the path effects, so PS_ALTERNATE overrides both the base dashes
            // and a user style with a 1-on, 1-off pattern.
            if (HasPenStyle(PenStyle.PS_ALTERNATE))
            {
                brush.PathEffect = SKPathEffect.CreateDash(new float[] { 1, 1 }, 0);
            }

            // Square takes precedence over flat and round is the default; the join selection below
            // follows the same order.
            if (HasPenStyle(PenStyle.PS_ENDCAP_SQUARE))
            {
                brush.StrokeCap = SKStrokeCap.Square;
            }
            else if (HasPenStyle(PenStyle.PS_ENDCAP_FLAT))
            {
                brush.StrokeCap = SKStrokeCap.Butt;
            }
            else
            {
                brush.StrokeCap = SKStrokeCap.Round;
            }

            if (HasPenStyle(PenStyle.PS_JOIN_BEVEL))
            {
                brush.StrokeJoin = SKStrokeJoin.Bevel;
            }
            else if (HasPenStyle(PenStyle.PS_JOIN_MITER))
            {
                brush.StrokeJoin = SKStrokeJoin.Miter;
            }
            else
            {
                brush.StrokeJoin = SKStrokeJoin.Round;
            }

            emf.CurrentPen = brush;
            // Nothing in this method sets immutable, so the pen is always left replaceable.
            emf.penIsImmutable = immutable;
        }

        public bool HasPenStyle(PenStyle style)
        {
            return (Style & style) == style;
        }

        private bool HasBasePenStyle(PenStyle style)
        {
            // Masks the style to its low four bits before comparing, so combined flags in higher
            // bits are ignored.
            return ((int)Style & 0x0F) == (int)style;
        }

        public override string ToString()
        {
            return $"LogPenEx = {Color}, {Style}, {Width}";
        }
    }
}
