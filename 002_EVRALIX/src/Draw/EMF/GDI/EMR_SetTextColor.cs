/*
 * Reads a color reference as the text color, and copies it into the image's TextColor when
 * rendered.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetTextColor : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETTEXTCOLOR;

        public SKColor TextColor { get; set; }

        public EMR_SetTextColor(EMFReader reader, int Length)
        {
            this.TextColor = reader.ReadColorRef();

            // Extra bytes beyond these 12 up to Length are skipped so the following record is read
            // from its start.
            int bytesInRecord = 12;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            emf.TextColor = this.TextColor;
        }

        public override string ToString()
        {
            return "Set Text Color = " + this.TextColor.ToString();
        }
    }
}
