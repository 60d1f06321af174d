/*
 * Reads a viewport origin point, and rendering copies it into the image's ViewportOrigin.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetViewPortOrgEx : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETVIEWPORTORGEX;

        public SKPointI ViewportOrigin { get; set; }

        public EMR_SetViewPortOrgEx(EMFReader reader, int Length)
        {
            this.ViewportOrigin = reader.ReadPoint();

            // 16 covers the fixed part here. A Length of 24 would skip 8 trailing bytes so the
            // reader stays on record boundaries.
            int bytesInRecord = 16;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            emf.ViewportOrigin = this.ViewportOrigin;
        }

        public override string ToString()
        {
            return string.Format("Set Viewport Origin = {0}, {1}", this.ViewportOrigin.X, this.ViewportOrigin.Y);
        }
    }
}
