using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Create a LoPen and add it to the object table.
    /// This class implements the specification for the EMR_CREATEPEN
    /// record.
    /// </summary>
    public class EMR_CreatePen : EMFRecord
    {
        #region Properties

        public override RecordType RecordType => RecordType.EMR_CREATEPEN;
        public int Index { get; set; }
        public EVRALIX.Draw.EMF.GDI.BitmapRecords.LogPen Pen { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Reads an EMR_CREATEPEN from the input stream.
        /// </summary>
        public EMR_CreatePen(EMFReader reader, int Length)
        {
            Index = reader.ReadInt32();
            Pen = new EVRALIX.Draw.EMF.GDI.BitmapRecords.LogPen(reader);

            // 28 is the 8-byte header, the 4-byte index and the 16-byte pen.
            int nLength = 28;    // 8+20
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_CreatePen

        #endregion Constructors

        #region EMFRecord Public Methods

        /// <summary>
        /// The pen is stored in the object table elsewhere; this record draws nothing.
        /// </summary>
        public override void Render(EMFImage emf)
        {
            // Not drawing, just creating a Pen in the object table
        } // end Render

        public override string ToString()
        {
            return string.Format("Create Object {0} = {1}", Index, Pen.ToString());
        }

        #endregion EMFRecord Public Methods
    } // class EMR_CreatePen
} // namespace
