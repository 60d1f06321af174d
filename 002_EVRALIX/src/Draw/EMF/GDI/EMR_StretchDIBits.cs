/*
 * Parses a stretched device-independent bitmap record: bounds, source and destination rectangles,
 * color usage, raster operation and the decoded image. Rendering scales the image into the
 * destination rectangle on the image's canvas.
 */
using SkiaSharp;
using EVRALIX.Draw.EMF.GDI.BitmapRecords;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_StretchDIBits : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_STRETCHDIBITS;

        public SKRectI Bounds { get; set; }
        public SKRectI Destination { get; set; }
        public SKRectI Source { get; set; }

        public TernaryRasterOperation BitBltRasterOperation { get; set; }
        public SKBitmap Image { get; set; }
        public EMFImageLoader.BitmapInfoHeader Header { get; set; }
        public byte[] Bits { get; set; }
        public DIBColors Usage { get; set; }

        public EMR_StretchDIBits(EMFReader reader, int Length)
        {
            this.Bounds = reader.ReadRectangle();
            int DestX = reader.ReadInt32();
            int DestY = reader.ReadInt32();

            // C# evaluates arguments left to right, so the four reads map to x, y, width and
            // height in record order.
            this.Source = SKRectI.Create(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());

            int offBmiSrc = reader.ReadInt32();
            int cbBmiSrc = reader.ReadInt32();
            int offBitsSrc = reader.ReadInt32();
            int cbBitsSrc = reader.ReadInt32();

            this.Usage = (DIBColors)reader.ReadInt32();
            this.BitBltRasterOperation = (TernaryRasterOperation)reader.ReadInt32();

            // The destination width and height follow the usage and raster operation fields in the
            // record, so the rectangle is completed only here.
            this.Destination = SKRectI.Create(DestX, DestY, reader.ReadInt32(), reader.ReadInt32());

            // GetImage receives the consumed byte count by reference. Any remainder up to Length
            // is then skipped so the reader ends at the record's end.
            int ActualBytesInRecord = 80;

            this.Image = EMFImageLoader.GetImage(reader, offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc, Length, ref ActualBytesInRecord);

            if (ActualBytesInRecord < Length)
            {
                reader.ReadBytes(Length - ActualBytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            // Both a decoded image and a canvas must exist, otherwise the record draws nothing.
            if (this.Image != null && emf.Canvas != null)
            {
                emf.DrawImage(this.Image, this.Destination.Left, this.Destination.Top, this.Destination.Width, this.Destination.Height);
            }
        }
    }
}
