/*
 * Reads a mapping mode as a raw integer cast to the enum, and copies it into the image's MapMode
 * on render.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetMapMode : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETMAPMODE;

        public MapMode MapMode { get; set; }

        public EMR_SetMapMode(EMFReader reader, int Length)
        {
            this.MapMode = (MapMode)reader.ReadInt32();

            // Any bytes beyond these 12 up to Length are skipped, keeping the reader aligned on
            // the next record.
            int bytesInRecord = 12;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            emf.MapMode = this.MapMode;
        }

        public override string ToString()
        {
            return "Set MapMode = " + this.MapMode.ToString();
        }
    }
}
