/*
 * Reads a window origin point, and rendering copies it into the image's WindowOrigin.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetWindowOrgEx : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETWINDOWORGEX;

        public SKPointI WindowOrigin { get; set; }

        public EMR_SetWindowOrgEx(EMFReader reader, int Length)
        {
            this.WindowOrigin = reader.ReadPoint();

            // Trailing bytes beyond these 16 up to Length are skipped so the following record
            // starts in place.
            int bytesInRecord = 16;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            emf.WindowOrigin = this.WindowOrigin;
        }

        public override string ToString()
        {
            return string.Format("Set Window Origin = {0}, {1}", this.WindowOrigin.X, this.WindowOrigin.Y);
        }

    }
}
