/*
 * Reads an unsigned miter limit, and copies it into the image's MiterLimit when rendered.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetMiterLimit : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETMAPMODE;

        public uint MiterLimit { get; set; }

        public EMR_SetMiterLimit(EMFReader reader, int Length)
        {
            this.MiterLimit = reader.ReadUInt32();

            // With a Length of 16, the 4 bytes past these 12 are skipped so the next record starts
            // in place.
            int bytesInRecord = 12;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            emf.MiterLimit = this.MiterLimit;
        }

        public override string ToString()
        {
            return "Set MiterLimit = " + this.MiterLimit.ToString();
        }
    }
}
