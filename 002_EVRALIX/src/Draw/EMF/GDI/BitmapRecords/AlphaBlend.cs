/*
 * Parses an alpha-blend bitmap record from the reader. It fills in bounds, destination and source
 * rectangles, blend settings, a transform, a background color, a color-usage value and a decoded
 * bitmap. Fields are read in the record's fixed order. The source origin is therefore held until
 * its width and height arrive later, after the bitmap offsets.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    public class AlphaBlend : BitmapRecord
    {
        public override BMRType BMRType => BMRType.AlphaBlend;

        public SKRectI Bounds { get; set; }
        public SKRectI Destination { get; set; }
        public BlendFunction BlendFunction { get; set; }
        public SKRectI Source { get; set; }
        public SKMatrix Transform { get; set; }
        public SKColor BackgroundColor { get; set; }
        public DIBColors UsageSource { get; set; }
        public SKBitmap Image { get; set; }
        public AlphaBlend(EMFReader reader, int Length)
        {
            this.Bounds = reader.ReadRectangle();

            SKPointI DestinationOrigin = reader.ReadPoint();
            SKSizeI DestinationSize = reader.ReadSize();

            // Origin plus size gives the far edges, so origin (10, 20) with size (30, 40) yields
            // left 10, top 20, right 40, bottom 60.
            this.Destination = new SKRectI(DestinationOrigin.X, DestinationOrigin.Y, DestinationOrigin.X + DestinationSize.Width, DestinationOrigin.Y + DestinationSize.Height);
            // Read in the blending function
            this.BlendFunction = new BlendFunction(reader);

            int ixSource = reader.ReadInt32();
            int iySource = reader.ReadInt32();

            this.Transform = reader.ReadMatrix();
            this.BackgroundColor = reader.ReadColorRef();

            this.UsageSource = (DIBColors)reader.ReadInt32();

            int offBmiSrc = reader.ReadInt32();
            int cbBmiSrc = reader.ReadInt32();

            int offBitsSrc = reader.ReadInt32();
            int cbBitsSrc = reader.ReadInt32();

            int cxSource = reader.ReadInt32();
            int cySource = reader.ReadInt32();

            // The source origin read earlier is paired with cxSource and cySource here, using the
            // same origin-plus-size rule as the destination.
            this.Source = new SKRectI(ixSource, iySource, ixSource + cxSource, iySource + cySource);

            // The count of bytes consumed so far goes to GetImage by reference. Whatever remains
            // below Length afterwards is skipped, so the reader ends at the record's end.
            int ActualBytesInRecord = 100;

            this.Image = EMFImageLoader.GetImage(reader, offBmiSrc, cbBmiSrc, offBitsSrc, cbBitsSrc, Length, ref ActualBytesInRecord);

            if (ActualBytesInRecord < Length)
            {
                reader.ReadBytes(Length - ActualBytesInRecord);
            }
        }

        public override void PlayRecord(EMFImage emf)
        {
        }
    }
}
