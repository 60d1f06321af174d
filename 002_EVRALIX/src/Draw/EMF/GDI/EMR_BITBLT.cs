/*
 * Parses a bit-block transfer record and draws its bitmap. The constructor reads each field in
 * stream order and adds its size to nLength. It then passes the bitmap offsets and sizes to
 * EMFImageLoader.GetImage, which advances nLength by reference. Whatever is left of the record is
 * skipped, so the reader ends at the next record. Render draws only when an image was decoded and
 * a canvas exists.
 */
using SkiaSharp;


    namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Class for the MS-EMF file.  This class implements a portion of the specification for the 
    /// EMR_BITBLT record.
    /// </summary>
    public class EMR_BITBLT : EVRALIX.Draw.EMF.EMFRecord
    {
        #region Properties

        public override RecordType RecordType => RecordType.EMR_BITBLT;
        public SKRectI Bounds { get; set; }
        public SKRectI Destination { get; set; }
        public SKRectI Source { get; set; }
        public EVRALIX.Draw.EMF.GDI.BitmapRecords.TernaryRasterOperation BitBltRasterOperation { get; set; }
        public SKMatrix Transform { get; set; }
        public SKColor Background { get; set; }
        public SKBitmap Image { get; set; }
        public EMFImageLoader.BitmapInfoHeader Header { get; set; }
        public byte[] Bits { get; set; }
        public EVRALIX.Draw.EMF.GDI.BitmapRecords.DIBColors Usage { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Reads an EMR_BITBLT from the input stream.
        /// </summary>
        public EMR_BITBLT(EMFReader reader, int Length)
        {
            // Starts at 8 for the record type and size that were read before this constructor
            // runs.
            int nLength = 8;
            Bounds = reader.ReadRectangle();
            nLength += 16;

            int x = reader.ReadInt32();
            int y = reader.ReadInt32();
            int cx = reader.ReadInt32();
            int cy = reader.ReadInt32();
            // cx and cy are extents, not corners: x 10, y 20, cx 100, cy 50 gives right 110 and
            // bottom 70.
            Destination = SKRectI.Create(x, y, cx, cy);

            this.BitBltRasterOperation = (EVRALIX.Draw.EMF.GDI.BitmapRecords.TernaryRasterOperation)reader.ReadInt32();

            x = reader.ReadInt32();
            y = reader.ReadInt32();
            nLength += 16 + 4 + 8;

            // No source size is read, so the source rectangle reuses the destination extents.
            Source = SKRectI.Create(x, y, cx, cy);

            Transform = reader.ReadMatrix();
            Background = reader.ReadColorRef();

            Usage = (EVRALIX.Draw.EMF.GDI.BitmapRecords.DIBColors)reader.ReadInt32();
            nLength += 24 + 4 + 4;

            int offBmiSrc = reader.ReadInt32();
            int cbBmiSrc = reader.ReadInt32();
            int offBitsSrc = reader.ReadInt32();
            int cbBitsSrc = reader.ReadInt32();

            nLength += 16;

            // GetImage receives the record length and nLength by reference, so the final skip
            // accounts for what it consumed.
            this.Image = EVRALIX.Draw.EMF.EMFImageLoader.GetImage(reader, offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc, Length, ref nLength);

            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_BITBLT

        #endregion Constructors

        #region Public Methods

        public override void Render(EMFImage emf)
        {
            if ((this.Image != null) && (emf.Canvas != null))
                emf.DrawImage(this.Image, this.Transform, Destination, Source);
        } // end Render

        #endregion Public Methods

    } // class EMR_BITBLT
} // namespace
