/*
 * Reads a binary raster mode as a raw integer cast to the enum, and stores it on the image when
 * rendered.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetROP2 : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETROP2;

        public RasterOp ROP2Mode { get; set; }

        public EMR_SetROP2(EMFReader reader, int Length)
        {
            this.ROP2Mode = (RasterOp)reader.ReadInt32();

            // Bytes beyond the 12 counted here are skipped, so a longer record still leaves the
            // reader at the next one.
            int bytesInRecord = 12;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            emf.ROP2Mode = this.ROP2Mode;
        }

        public override string ToString()
        {
            return "Set ROP2 Mode = " + this.ROP2Mode.ToString();
        }
    }
}
