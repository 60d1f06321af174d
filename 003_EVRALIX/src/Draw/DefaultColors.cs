/*
 * Fixed palette for Skia drawing: each field converts a named Colors value to an SKColor once,
 * when the class is first used, and every view then reads the same static instances. The fields
 * fall into three groups: diagnostic status, test coverage, and general drawing.
 */
using SkiaSharp;

namespace EVRALIX.Draw
{
    /// <summary>
    /// Colors the views paint the design with: the diagnostic status of items, test coverage,
    /// backgrounds and selection grips.
    /// </summary>
    public static class DefaultColors
    {
        // Diagnostic status; the session colors are the grays of items with no status yet.
        public static readonly SKColor Isolated = Colors.Red.ToSKColor();
        /// <summary>
        /// The paler shades pair with the full colors beside them: IsolatedWithin with Isolated,
        /// SecondarySuspect with PrimarySuspect, and PartiallyGood with Good.
        /// </summary>
        public static readonly SKColor IsolatedWithin = Colors.LightCoral.ToSKColor();
        public static readonly SKColor PrimarySuspect = Colors.Yellow.ToSKColor();
        public static readonly SKColor SecondarySuspect = Colors.LightYellow.ToSKColor();
        public static readonly SKColor Good = Colors.Lime.ToSKColor();
        public static readonly SKColor PartiallyGood = Colors.PaleGreen.ToSKColor();
        public static readonly SKColor Session = Colors.Silver.ToSKColor();
        public static readonly SKColor DarkSession = Colors.Grey.ToSKColor();
        public static readonly SKColor AnnoObjectSession = Colors.Gainsboro.ToSKColor();

        // Tests.
        public static readonly SKColor Covered = Colors.LightGreen.ToSKColor();
        public static readonly SKColor Interference = Colors.Orange.ToSKColor();
        /// <summary>
        /// This is the same blue as ComponentGrip, so color alone does not tell a test location
        /// from a component grip.
        /// </summary>
        public static readonly SKColor Location = Colors.Blue.ToSKColor();
        public static readonly SKColor Stimuli = Colors.Magenta.ToSKColor();
        public static readonly SKColor RelatedNet = Colors.DodgerBlue.ToSKColor();

        // Drawing.
        public static readonly SKColor DrawingBackground = Colors.White.ToSKColor();
        public static readonly SKColor ControlBackground = Colors.WhiteSmoke.ToSKColor();
        public static readonly SKColor Object = Colors.Black.ToSKColor();
        /// <summary>
        /// Unlike the other fields, this one keeps the Colors value rather than an SKColor, so a
        /// caller painting with Skia must convert it first, for example with ToSKColor.
        /// </summary>
        public static readonly Colors SelectionFill = Colors.LightSkyBlue;
        public static readonly SKColor ComponentGrip = Colors.Blue.ToSKColor();
        /// <summary>
        /// This is the same red as Isolated.
        /// </summary>
        public static readonly SKColor AssemblyGrip = Colors.Red.ToSKColor();
        public static readonly SKColor GroupItem = Colors.Green.ToSKColor();
    }
}
