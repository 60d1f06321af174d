using SkiaSharp;


    namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMF Record EMR_CLOSEFILGURE.  This record closes an open figure in a path.
    /// </summary>
    public class EMR_CloseFigure : EVRALIX.Draw.EMF.EMFRecord
    {
        #region EMRecord Overrides

        public override RecordType RecordType => RecordType.EMR_CLOSEFIGURE;

        #endregion EMRecord Overrides

        #region Constructor

        /// <summary>
        /// Reads an EMR_CLOSEFILGURE from the input stream.
        /// </summary>
        public EMR_CloseFigure(EMFReader reader, int Length)
        {
            // Only the 8-byte header is parsed; the rest is skipped.
            int nLength = 8;
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_CloseFigure

        #endregion Constructor

        #region EMRecord Overrides

        /// <summary>
        /// Implements the Rendering of the Close Path Call.
        /// </summary>
        /// <param name="emf">EMF Image Context.</param>
        public override void Render(EMFImage emf)
        {
            // Outside a path this record does nothing.
            if (emf.Path == null) return;
            // Closing joins the current figure's last point back to its first inside the recorded
            // path.
            emf.Path.Close();
        }

        public override string ToString()
        {
            return "Close Figure";
        }

        #endregion EMFRecord Overrides

    } // class EMR_CloseFigure
} // namespace
