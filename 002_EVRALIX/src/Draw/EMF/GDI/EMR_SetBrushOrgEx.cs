/*
 * Reads a brush origin point, and rendering copies it into the image's BrushOrigin.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetBrushOrgEx : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETBRUSHORGEX;

        public SKPointI BrushOrigin { get; set; }

        public EMR_SetBrushOrgEx(EMFReader reader, int Length)
        {
            this.BrushOrigin = reader.ReadPoint();

            // 16 is the size treated as the record's fixed part. Extra bytes up to Length are
            // skipped, so a Length of 20 drops 4 bytes and leaves the reader at the next record.
            int bytesInRecord = 16;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            emf.BrushOrigin = this.BrushOrigin;
        }

        public override string ToString()
        {
            return string.Format("Set Brush Origin = {0}, {1}", this.BrushOrigin.X, this.BrushOrigin.Y);
        }
    }
}
