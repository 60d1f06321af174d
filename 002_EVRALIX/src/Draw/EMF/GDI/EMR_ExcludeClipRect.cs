namespace EVRALIX.Draw.EMF.GDI
{
    using System;
    using SkiaSharp;

    /// <summary>
    /// Class for Record EMR_EXCLUDECLIPRECT.  This class implementd the specification for
    /// this record
    /// </summary>
    public class EMR_ExcludeClipRect : EVRALIX.Draw.EMF.EMFRecord
    {
        #region EMFRecord Overrides

        public override RecordType RecordType => RecordType.EMR_EXCLUDECLIPRECT;

        #endregion

        #region Properties

        public SKRectI Clip { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Reads an EMR_EXCLUDECLIPRECT from the input stream.
        /// </summary>
        public EMR_ExcludeClipRect(EMFReader reader, int Length)
        {
            Clip = reader.ReadRectangle();

            int nLength = 24; // 8+16
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_EXCLUDECLIPRECT

        #endregion Constructors

        #region EMFRecord Overrides

        public override void Render(EMFImage emf)
        {
            if (emf.Canvas == null) return;
            // Difference removes the rectangle from the current clip, and anti-aliasing softens
            // its edges.
            emf.Canvas.ClipRect(SKRect.Create(Clip.Left, Clip.Top, Clip.Width, Clip.Height), SKClipOperation.Difference, true);
        } // Render

        public override String ToString()
        {
            return "Exclude Clipping Rectangle = " + this.Clip.ToString();
        } // ToString

        #endregion EMFRecord Overrides

    } // class EMR_ExcludeClipRect
} // namespace
