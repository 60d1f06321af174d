    using SkiaSharp;
using System;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// This record specifies an ellipse. The center point of the ellipse is the center point of 
    /// the specified bounding rectangle. The ellipse is outlined by using the current pen and is 
    /// filled by using the current brush.
    /// </summary>
    public class EMR_Ellipse : EVRALIX.Draw.EMF.EMFRecord
    {
        #region EMRecord Overrides

        public override RecordType RecordType => RecordType.EMR_ELLIPSE;

        #endregion EMRecord Overrides

        #region Properties

        public SKRectI Box { get; set; }

        #endregion Properties

        #region Constructors
        /// <summary>
        /// Reads an EMR_ELLIPSE from the input stream.
        /// </summary>
        public EMR_Ellipse(EMFReader reader, int Length)
        {
            Box = reader.ReadRectangle();

            // 24 is the 8-byte header plus the 16-byte box.
            int nLength = 24;
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_Ellipse

        #endregion Constructors

        #region EMFRecord Overrides

        /// <summary>
        /// Places an ellipse on the canvas using the current brush and pen.
        /// </summary>
        /// <param name="emf">EMF Image Context.</param>
        public override void Render(EMFImage emf)
        {
            if (emf.Canvas == null) return;
            // The fill is drawn before the outline so the pen stays visible over the brush.
            if (emf.CurrentBrush != null)
                emf.Canvas.DrawOval(new SKRect(Box.Left, Box.Top, Box.Right, Box.Bottom), emf.CurrentBrush);

            if (emf.CurrentPen != null)
            {
                // This paint is not disposed here, unlike in the poly records.
                SKPaint dp = emf.GetROP2Pen();
                if (dp != null)
                    emf.Canvas.DrawOval(new SKRect(Box.Left, Box.Top, Box.Right, Box.Bottom), dp);
            }
        }

        public override String ToString()
        {
            return "Draw Ellipse = " + this.Box.ToString();
        }

        #endregion EMFRecord Overrides

    } // class EMR_Ellipse
} // namespace
