/*
 * Reads a viewport extent as a width and height, and rendering copies it into the image's
 * ViewportSize.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetViewportExtEx : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETVIEWPORTEXTEX;

        public SKSizeI ViewportExtent { get; set; }

        public EMR_SetViewportExtEx(EMFReader reader, int Length)
        {
            this.ViewportExtent = reader.ReadSize();

            // Bytes beyond these 16 up to Length are discarded so the reader ends exactly at the
            // record's end.
            int bytesInRecord = 16;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            emf.ViewportSize = this.ViewportExtent;
        }

        public override string ToString()
        {
            return string.Format("Set Viewport Extent = {0}, {1}", this.ViewportExtent.Width, this.ViewportExtent.Height);
        }
    }
}
