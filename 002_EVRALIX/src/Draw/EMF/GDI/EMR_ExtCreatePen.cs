using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Create an ExtPen and add it to the object table.
    /// This class implements the specification for the EMR_EXTCREATEPEN
    /// record.
    /// </summary>
    public class EMR_ExtCreatePen : EMFRecord
    {
        #region Properties

        public override RecordType RecordType => RecordType.EMR_EXTCREATEPEN;
        public int Index { get; set; }
        public EVRALIX.Draw.EMF.GDI.BitmapRecords.LogPenEx Pen { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Reads an EMR_EXTCREATEPEN from the input stream.
        /// </summary>
        public EMR_ExtCreatePen(EMFReader reader, int Length)
        {
            Index = reader.ReadInt32();
            int offBmi = reader.ReadInt32();
            int cbBmi = reader.ReadInt32();
            int offBits = reader.ReadInt32();
            int cbBits = reader.ReadInt32();

            Pen = new EVRALIX.Draw.EMF.GDI.BitmapRecords.LogPenEx(reader);

            // 28 is the header plus index and the four bitmap fields, to which the pen's own size
            // is added.
            int nLength = 8 + 20 + Pen.size;  // 8+20+Pen Size

            // extcreatepen get a bitmap
            if ((nLength < Length) && ((cbBmi > 0) || (cbBits > 0)))
            {
                Pen.PatternImage = EVRALIX.Draw.EMF.EMFImageLoader.GetImage(reader, offBmi, cbBmi, offBits, cbBits, Length, ref nLength);
            }
            else
            {
                // Without pattern data the pen has no image, and any leftover bytes are skipped
                // below.
                Pen.PatternImage = null;
            }

            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_ExtCreatePen

        #endregion Constructors

        #region EMFRecord Public Methods

        public override void Render(EMFImage emf)
        {
            // Not drawing, just creating a Pen in the object table
        } // Render

        public override string ToString()
        {
            return "Create " + Pen.ToString();
        }

        #endregion EMFRecord Public Methods
    } // class EMR_ExtCreatePen
} // namespace
