/*
 * Reads a bitmap info header field by field, in the order the header stores them. When the stored
 * image size is zero, it computes the size from the dimensions.
 */
namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    public class BitmapHeader
    {
        public int HeaderSize { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public short ColorPlanes { get; set; }
        public short BitCount { get; set; }
        public CompressionMethod CompressionMethod { get; set; }
        public int ImageSize { get; set; }
        public int XPelsPerMeter { get; set; }
        public int YPelsPerMeter { get; set; }
        public int ColorsUsed { get; set; }
        public int ImportantColors { get; set; }

        public BitmapHeader(EMFReader reader)
        {
            // Read and Store the dimensions of the image
            this.HeaderSize = reader.ReadInt32();
            this.Width = reader.ReadInt32();
            this.Height = reader.ReadInt32();

            // Various fields needed to detmine the image type
            this.ColorPlanes = reader.ReadInt16();
            this.BitCount = reader.ReadInt16();
            this.CompressionMethod = (CompressionMethod)reader.ReadInt32();
            this.ImageSize = reader.ReadInt32();
            // A zero size is rebuilt as rows padded to 4-byte multiples times the absolute height.
            // Width 10 at 24 bits gives (240 + 31) / 32 * 4 = 32 bytes per row, and Height -5
            // gives 5 rows, or 160 bytes. Abs keeps a negative height from producing a negative
            // size.
            if (this.ImageSize == 0)
            {
                this.ImageSize = ((Width * BitCount + 31) / 32 * 4) * System.Math.Abs(Height);
            }
            this.XPelsPerMeter = reader.ReadInt32();
            this.YPelsPerMeter = reader.ReadInt32();

            // For colors that require a palette
            this.ColorsUsed = reader.ReadInt32();
            this.ImportantColors = reader.ReadInt32();
        }
    }
}
