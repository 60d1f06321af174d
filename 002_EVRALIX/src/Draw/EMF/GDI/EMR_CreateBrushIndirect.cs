using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Create a solid brush and add it to the object table.
    /// This class implements the specification for the EMR_CREATEBRUSHINDIRECT
    /// record.
    /// </summary>
    public class EMR_CreateBrushIndirect : EMFRecord
    {
        #region Properties

        public override RecordType RecordType => RecordType.EMR_CREATEBRUSHINDIRECT;
        public int Index { get; set; }
        public EVRALIX.Draw.EMF.GDI.BitmapRecords.LogBrush Brush { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Reads an EMR_CREATEBRUSHINDIRECT from the input stream.
        /// </summary>
        public EMR_CreateBrushIndirect(EMFReader reader, int Length)
        {
            Index = reader.ReadInt32();
            this.Brush = new EVRALIX.Draw.EMF.GDI.BitmapRecords.LogBrush(reader);

            // 24 is the 8-byte header, the 4-byte index and the 12-byte brush.
            int nLength = 24;    // 8+4+12
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_CreateBrushIndirect

        #endregion Constructors

        #region EMFRecord Public Methods

        /// <summary>
        /// Adding the brush to the object table happens elsewhere; this record draws nothing.
        /// </summary>
        public override void Render(EMFImage emf)
        {
            // Not drawing, just creating a Brush in the object table
        } // end Render

        public override string ToString()
        {
            // ToString needs Brush to have been set by the constructor.
            return string.Format("Create Object {0} = {1}", Index, this.Brush.ToString());
        }

        #endregion EMFRecord Public Methods

    } // class EMR_CreateBrushIndirect
} // namespace
