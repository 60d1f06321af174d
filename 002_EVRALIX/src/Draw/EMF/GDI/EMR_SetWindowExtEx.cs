/*
 * Reads a window extent as a width and height, and rendering copies it into the image's
 * WindowSize.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetWindowExtEx : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETWINDOWEXTEX;

        public SKSizeI WindowExtent { get; set; }

        public EMR_SetWindowExtEx(EMFReader reader, int Length)
        {
            this.WindowExtent = reader.ReadSize();

            // Any bytes past the 16 counted here are skipped, keeping the next record's read
            // aligned.
            int bytesInRecord = 16;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            emf.WindowSize = this.WindowExtent;
        }

        public override string ToString()
        {
            return string.Format("Set Window Extent = {0}, {1}", this.WindowExtent.Width, this.WindowExtent.Height);
        }

    }
}
