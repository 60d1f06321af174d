/*
 * Reads an ICM mode as a raw integer cast to the enum, and copies it into the image state on
 * render.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetICMMode : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETICMMODE;

        public ICMMode ICMMode { get; set; }

        public EMR_SetICMMode(EMFReader reader, int Length)
        {
            this.ICMMode = (ICMMode)reader.ReadInt32();

            // Bytes past the 12 counted here are discarded so the following record begins where
            // the reader expects.
            int bytesInRecord = 12;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            emf.ICMMode = this.ICMMode;
        }

        public override string ToString()
        {
            return "Set ICM Mode = " + this.ICMMode.ToString();
        }
    }
}
