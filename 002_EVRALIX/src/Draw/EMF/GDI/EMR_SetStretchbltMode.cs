/*
 * Reads a stretch mode as the record's only field, keeping it on the record where ToString reports
 * it.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetStretchBLTMode : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETSTRETCHBLTMODE;

        public StretchMode StretchMode { get; set; }

        public EMR_SetStretchBLTMode(EMFReader reader, int Length)
        {
            this.StretchMode = (StretchMode)reader.ReadInt32();

            // Any bytes past these 12 up to Length are discarded to keep the reader aligned.
            int bytesInRecord = 12;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
        }

        public override string ToString()
        {
            return "Set StretchMode = " + this.StretchMode.ToString();
        }

    }
}
