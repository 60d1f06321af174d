/*
 * Maps stock object identifiers to preset brushes, pens and fonts. The static fields are built
 * once and returned directly, so every caller receives the same instance and a change made through
 * one is seen by all. Null brushes and pens are ordinary solid objects with a transparent color,
 * and drawing with them paints nothing visible. Fonts are fixed families at size 12.
 */
using EVRALIX.Draw.EMF.GDI.BitmapRecords;
using SkiaSharp;
using System;

namespace EVRALIX.Draw.EMF.GDI
{
    public class StockObjects
    {
        public static readonly IGDIObject WHITE_BRUSH = new LogBrush(BrushStyle.BS_SOLID, SKColors.White, EMRHatchStyle.HS_SOLIDCLR);
        public static readonly IGDIObject LTGRAY_BRUSH = new LogBrush(BrushStyle.BS_SOLID, SKColors.LightGray, EMRHatchStyle.HS_SOLIDCLR);
        public static readonly IGDIObject GRAY_BRUSH = new LogBrush(BrushStyle.BS_SOLID, SKColors.Gray, EMRHatchStyle.HS_SOLIDCLR);
        public static readonly IGDIObject DKGRAY_BRUSH = new LogBrush(BrushStyle.BS_SOLID, SKColors.DarkGray, EMRHatchStyle.HS_SOLIDCLR);
        public static readonly IGDIObject BLACK_BRUSH = new LogBrush(BrushStyle.BS_SOLID, SKColors.Black, EMRHatchStyle.HS_SOLIDCLR);
        /// <summary>
        /// This brush is transparent rather than absent, so code that only checks for a null brush
        /// still fills, with no visible result.
        /// </summary>
        public static readonly IGDIObject NULL_BRUSH = new LogBrush(BrushStyle.BS_SOLID, SKColors.Transparent, EMRHatchStyle.HS_SOLIDCLR);

        public static readonly IGDIObject WHITE_PEN = new LogPen(PenStyle.PS_COSMETIC, 1, SKColors.White);
        public static readonly IGDIObject BLACK_PEN = new LogPen(PenStyle.PS_COSMETIC, 1, SKColors.Black);
        public static readonly IGDIObject NULL_PEN = new LogPen(PenStyle.PS_COSMETIC, 1, SKColors.Transparent);

        public static readonly IGDIObject OEM_FIXED_FONT = new LogFont("Courier New", 12);
        public static readonly IGDIObject ANSI_FIXED_FONT = new LogFont("Courier New", 12);
        public static readonly IGDIObject ANSI_VAR_FONT = new LogFont("Arial", 12);
        public static readonly IGDIObject SYSTEM_FONT = new LogFont("Lucida Console", 12);
        public static readonly IGDIObject DEVICE_DEFAULT_FONT = new LogFont("Arial", 12);

        /// <summary>
        /// The default palette has no object here, so looking it up yields null, which callers must
        /// handle.
        /// </summary>
        public static readonly IGDIObject DEFAULT_PALETTE = null;

        public static readonly IGDIObject SYSTEM_FIXED_FONT = new LogFont("Courier New", 12);
        public static readonly IGDIObject DEFAULT_GUI_FONT = new LogFont("Arial", 12);

        /// <summary>
        /// The DC brush and pen are fixed at white and black here.
        /// </summary>
        public static readonly IGDIObject DC_BRUSH = new LogBrush(BrushStyle.BS_SOLID, SKColors.White, EMRHatchStyle.HS_SOLIDCLR);
        public static readonly IGDIObject DC_PEN = new LogPen(PenStyle.PS_COSMETIC, 1, SKColors.Black);

        /// <summary>
        /// Each recognised identifier returns its matching static field, except one font case that
        /// builds a new object.
        /// </summary>
        public static IGDIObject GetStockObject(StockObject StockObject)
        {
            switch (StockObject)
            {
                case StockObject.WHITE_BRUSH:
                    return WHITE_BRUSH;
                case StockObject.LTGRAY_BRUSH:
                    return LTGRAY_BRUSH;
                case StockObject.GRAY_BRUSH:
                    return GRAY_BRUSH;
                case StockObject.DKGRAY_BRUSH:
                    return DKGRAY_BRUSH;
                case StockObject.BLACK_BRUSH:
                    return BLACK_BRUSH;
                case StockObject.NULL_BRUSH:
                    return NULL_BRUSH;
                case StockObject.WHITE_PEN:
                    return WHITE_PEN;
                case StockObject.BLACK_PEN:
                    return BLACK_PEN;
                case StockObject.NULL_PEN:
                    return NULL_PEN;
                case StockObject.OEM_FIXED_FONT:
                    return OEM_FIXED_FONT;
                case StockObject.ANSI_FIXED_FONT:
                    return ANSI_FIXED_FONT;
                case StockObject.ANSI_VAR_FONT:
                    return ANSI_VAR_FONT;
                case StockObject.SYSTEM_FONT:
                    return SYSTEM_FONT;
                case StockObject.DEVICE_DEFAULT_FONT:
                    // This case creates a fresh font on each call instead of returning the shared
                    // DEVICE_DEFAULT_FONT field, so two lookups never give the same instance.
                    return new LogFont("Arial", 12);
                case StockObject.DEFAULT_PALETTE:
                    return DEFAULT_PALETTE;
                case StockObject.SYSTEM_FIXED_FONT:
                    return SYSTEM_FIXED_FONT;
                case StockObject.DEFAULT_GUI_FONT:
                    return DEFAULT_GUI_FONT;
                case StockObject.DC_BRUSH:
                    return DC_BRUSH;
                case StockObject.DC_PEN:
                    return DC_PEN;
            }
            // Identifiers not listed in the switch yield null, the same result as the default
            // palette.
            return null;
        }
    }
}
