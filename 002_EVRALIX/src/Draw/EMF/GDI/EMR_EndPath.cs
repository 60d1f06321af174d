using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Class for Record EMR_ENDPATH.  This record closes a path.
    /// </summary>
    public class EMR_EndPath : EMFRecord
    {

        #region EMRecord Overrides

        public override RecordType RecordType => RecordType.EMR_ENDPATH;

        #endregion EMRecord Overrides

        #region Constructor

        /// <summary>
        /// Reads an EMR_ENDPATH from the input stream.
        /// Declared in 2.3.5.13
        /// </summary>
        public EMR_EndPath(EMFReader reader, int Length)
        {

            // Original 8 bytes in this message
            int nLength = 8;
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_EndPath

        #endregion Constructor

        #region EMFRecord Overrides

        /// <summary>
        /// End a Path once all Path Operations are complete.
        /// </summary>
        /// <param name="emf">EMF Image Context.</param>
        public override void Render(EMFImage emf)
        {
            // Only the recording flag is cleared; the path stays in place for later fill, stroke
            // or clip records.
            emf.PathOpen = false;
        }

        public override string ToString()
        {
            return "End Path";
        }

        #endregion EMFRecord Overrides

    } // class EMR_EndPath
} // namespace
