using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Create a brush based on a device independent bitmap and add it to the object table.
    /// This class implements the specification for the EMR_CREATEDIBPATTERNBRUSHP
    /// record.
    /// </summary>
    public class EMR_CreateDibPatternBrushPT : EMFRecord
    {
        #region Properties

        public override RecordType RecordType => RecordType.EMR_CREATEDIBPATTERNBRUSHPT;
        public int Index { get; set; }
        public EVRALIX.Draw.EMF.GDI.BitmapRecords.DibPatternBrush Brush { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Reads an EMR_CREATEDIBPATTERNBRUSHP from the input stream.
        /// </summary>
        public EMR_CreateDibPatternBrushPT(EMFReader reader, int Length)
        {
            Index = reader.ReadInt32();

            // 12 is the header plus index; the brush reader moves nLength past the bitmap data it
            // reads.
            int nLength = 12;    // 8+4
            Brush = new EVRALIX.Draw.EMF.GDI.BitmapRecords.DibPatternBrush(reader, Length, ref nLength);
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_CREATEDIBPATTERNBRUSHPT

        #endregion Constructors

        #region EMFRecord Public Methods

        public override void Render(EMFImage emf)
        {
            // Not drawing, just creating a Brush in the object table
        } // Render

        public override string ToString()
        {
            // The null checks report 0 by 0 when the pattern bitmap could not be decoded.
            return string.Format("Create Object {0} = Texture {1}, {2}", Index, Brush.Bitmap?.Width ?? 0, Brush.Bitmap?.Height ?? 0);
        }

        #endregion EMFRecord Public Methods

    } // class EMR_CreateDibPatternBrushPT
} // namespace
