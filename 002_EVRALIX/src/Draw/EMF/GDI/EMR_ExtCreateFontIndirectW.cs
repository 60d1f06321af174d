using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Create a Font and add it to the object table.
    /// This class implements the specification for the EMR_EXTCREATEFONTINDIRECTW
    /// record.
    /// </summary>
    public class EMR_ExtCreateFontIndirectW : EMFRecord
    {
        #region Properties

        public override RecordType RecordType => RecordType.EMR_EXTCREATEFONTINDIRECTW;
        public int Index { get; set; }
        public EVRALIX.Draw.EMF.GDI.BitmapRecords.LogFont LogFont { get; set; }
       
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Reads an EMR_EXTCREATEFONTINDIRECTW from the input stream.
        /// </summary>
        public EMR_ExtCreateFontIndirectW(EMFReader reader, int Length)
        {
            Index = reader.ReadInt32();

            // read the font
            int nLength = 12;

            // The size of the font data left in the record decides which font layout is read.
            int extra_length = Length - nLength;

            // Under 320 bytes reads the basic font; exactly 320 the panose form; more than 320 the
            // extended form.
            if (extra_length < 320)
            {
                LogFont = new EVRALIX.Draw.EMF.GDI.BitmapRecords.LogFont(reader);
            }
            else if (extra_length == 320)
            {
                LogFont = new EVRALIX.Draw.EMF.GDI.BitmapRecords.LogFontPanose(reader);
            }
            else
            {
                LogFont = new EVRALIX.Draw.EMF.GDI.BitmapRecords.LogFontExDv(reader);
            }
            // nLength is advanced by the font object's Height; the remaining bytes are then
            // skipped.
            nLength += LogFont.Height;

            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_EXTCREATEFONTINDIRECTW

        #endregion Constructors

        #region Public Methods
     
        public override void Render(EMFImage emf)
        {
            // Not drawing, just creating a font in the object table
        } // Render

        public override string ToString()
        {
            return "Create " + LogFont.ToString();
        }

        #endregion Public Methods
    } // class EMR_ExtCreateFontIndirectW
} // namespace
