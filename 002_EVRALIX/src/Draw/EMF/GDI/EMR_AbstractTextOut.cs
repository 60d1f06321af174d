/*
 * Holds the fields shared by text-output records and draws their string on the canvas. The
 * constructor reads the bounds, graphics mode and two scale factors in stream order. EmrText is
 * not read there, and Render draws nothing until it holds a non-empty string. Render first fills
 * the bounds when the background mode is opaque. It then picks a horizontal alignment from the
 * text-align flags, moves the reference y onto the baseline using the font metrics, and draws the
 * string in the text colour.
 */
namespace EVRALIX.Draw.EMF.GDI
{
    using SkiaSharp;

    /// <summary>
    /// Class for the MS-EMF file.  This class implements a portion of the specification for the EMR_*TEXTOUT 
    /// abstract record.
    /// </summary>
    public abstract class EMR_AbstractTextOut : EVRALIX.Draw.EMF.EMFRecord
    {
        #region Properties

        public SKRectI Bounds { get; set; }
        public EVRALIX.Draw.EMF.GDI.GraphicsMode GraphicsMode { get; set; }
        public float XScale { get; set; }
        public float YScale { get; set; }
        public EVRALIX.Draw.EMF.EMRText EmrText { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Creates a base EMR_ABSTRACTTEXTOUT structure
        /// </summary>
        /// <param name="reader"></param>
        public EMR_AbstractTextOut(EMFReader reader)
        {
            Bounds = reader.ReadRectangle();
            GraphicsMode = (EVRALIX.Draw.EMF.GDI.GraphicsMode)reader.ReadInt32();
            XScale = reader.ReadSingle();
            YScale = reader.ReadSingle();
        }

        #endregion Constructors

        #region EMFRecord Overrides

        public override void Render(EMFImage emf)
        {
            if ((emf.Canvas == null) || (EmrText == null) || (string.IsNullOrEmpty(EmrText.Text))) return;
            
            if (emf.BackgroundMode == BackgroundMode.Opaque)
            {
                using (SKPaint paint = new SKPaint { Color = emf.BackgroundColor, Style = SKPaintStyle.Fill })
                {
                    emf.Canvas.DrawRect(new SKRect(Bounds.Left, Bounds.Top, Bounds.Right, Bounds.Bottom), paint);
                }
            }

            int talign = emf.TextAligment;

            SKTextAlign align;
            // When the VTA_BASELINE bit is set, the vertical-text flags pick the alignment;
            // otherwise the TA_ flags do. With neither the centre nor the right bit set, the text
            // is left aligned.
            if ((talign & EMR_SetTextAlign.VTA_BASELINE) > 0)
            {
                if ((talign & EMR_SetTextAlign.VTA_CENTER) > 0) align = SKTextAlign.Center;
                else if ((talign & EMR_SetTextAlign.VTA_RIGHT) > 0) align = SKTextAlign.Right;
                else align = SKTextAlign.Left;
            }
            else
            {
                if ((talign & EMR_SetTextAlign.TA_CENTER) > 0) align = SKTextAlign.Center;
                else if ((talign & EMR_SetTextAlign.TA_RIGHT) > 0) align = SKTextAlign.Right;
                else align = SKTextAlign.Left;
            }

            float x = EmrText.Reference.X;
            float y = EmrText.Reference.Y;

            // A missing font stops rendering here, after the opaque background may already have
            // been filled.
            if (emf.Font == null) return;

            // Calculate the Y offset
            emf.Font.GetFontMetrics(out SKFontMetrics metrics);

            // Skia draws text with y on the baseline. Ascent is negative, so with top alignment an
            // ascent of -12 moves y from 100 to 112; with bottom alignment a descent of 3 moves it
            // from 100 to 97.
            if ((talign & EMR_SetTextAlign.TA_BASELINE) <= 0)
            {
                if ((talign & EMR_SetTextAlign.TA_BOTTOM) > 0)
                {
                    y -= metrics.Descent;
                }
                else
                {
                    y -= metrics.Ascent;
                }
            }

            // The paint is disposed in the finally block even if DrawText throws.
            SKPaint foreBrush = new SKPaint() { Color = emf.TextColor, Style = SKPaintStyle.Fill, IsAntialias = true };
            try
            {
                emf.Canvas.DrawText(EmrText.Text, x, y, align, emf.Font, foreBrush);
            }
            finally
            {
                foreBrush?.Dispose();
            }
        } // Render

        public override string ToString()
        {
            return ("Draw Text: " + EmrText?.ToString());
        } // ToString

        #endregion EMFRecord Overrides
    } // class EMR_AbstractTextOut
}    // namespace
