using SkiaSharp;

using System.Collections.Generic;


namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// This record specifies the end of the metafile.
    /// </summary>
    public class EMR_EOF : EMFRecord
    {
        #region EMRecord Overrides

        public override RecordType RecordType => RecordType.EMR_EOF;

        #endregion EMRecord Overrides

        #region Properties

        public List<SKColor> LogPalletes { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Reads an EMR_EOF from the input stream.
        /// </summary>
        public EMR_EOF(EMFReader reader, int Length)
        {
            LogPalletes = new List<SKColor>();
            // The first field is the number of palette entries, the second the byte offset of the
            // palette from the record start.
            int nPalEntries = (int)reader.ReadUInt32();
            int offPalEntries = (int)reader.ReadUInt32();
            int nLength = 16;

            if (nPalEntries > 0)
            {
                // Palette bytes before the table are skipped only when the offset points past what
                // has been read.
                if (nLength < offPalEntries)
                {
                    // Skip to start of table
                    reader.ReadBytes(offPalEntries - nLength);
                    nLength = offPalEntries;
                }

                for (int n = 0; n < nPalEntries; n++)
                {
                    // The first byte of each four-byte entry is discarded.
                    reader.ReadByte();
                    byte g = reader.ReadByte();
                    byte b = reader.ReadByte();
                    byte r = reader.ReadByte();
                    // The colour is built from r, b, g in that argument order.
                    LogPalletes.Add(new SKColor(r, b, g));
                    nLength += 4;
                }
            }

            // The trailing size field and any padding are skipped by this final realignment.
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_EOF

        #endregion Constructors

        #region EMFRecord Overrides

        public override void Render(EMFImage emf)
        {
            // No drawing for this record 
        } // Render

        #endregion EMFRecord Overrides

    } // class EMR_EOF
} // namespace
