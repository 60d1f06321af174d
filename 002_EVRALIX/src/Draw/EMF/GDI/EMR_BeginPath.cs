using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Class for the MS-EMF file.  This class implements a portion of the specification for the EMR_BEGINPATH
    /// record.
    /// </summary>
    public class EMR_BeginPath : EVRALIX.Draw.EMF.EMFRecord
    {
        #region EMRecord Overrides

        /// <summary>
        /// This record carries no data beyond its 8-byte header.
        /// </summary>
        public override RecordType RecordType => RecordType.EMR_BEGINPATH;

        #endregion EMRecord Overrides

        #region Constructor

        /// <summary>
        /// Reads an EMR_BEGINPATH from the input stream.
        /// </summary>
        public EMR_BeginPath(EMFReader reader, int Length)
        {
            // the current header plus size is 8 bytes
            int nLength = 8;
            // Any padding is consumed so the next record reads from its own start.
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_BeginPath

        #endregion Constructor

        #region Overrides of EMFRecord

        /// <summary>
        /// Begin a path for plaing back Vector Calls.
        /// </summary>
        /// <param name="emf">The image information being read.</param>
        public override void Render(EMFImage emf)
        {
            // A new path replaces any earlier one and takes the poly fill mode in force now, not
            // at fill time.
            emf.Path = new SKPath() { FillType = emf.PolyFillMode };
            // The path transform is reset to identity so a transform left from an earlier path
            // does not apply.
            emf.PathTransform = SKMatrix.Identity;
            // This marks the path as being recorded until a matching end-path record clears it.
            emf.PathOpen = true;

        } // end Render

        public override string ToString()
        {
            return "Begin Path";
        } // end ToString

        #endregion
    } // class EMR_BeginPath
} // namespace
