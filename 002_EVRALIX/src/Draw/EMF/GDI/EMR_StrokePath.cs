/*
 * Outlines the current path with the paint from GetROP2Pen, then disposes of the path and clears
 * it.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_StrokePath : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_STROKEPATH;

        public SKRectI Bounds { get; set; }

        public EMR_StrokePath(EMFReader reader, int Length)
        {
            this.Bounds = reader.ReadRectangle();

            int bytesInRecord = 24;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            // With no path or no canvas, the record is a no-op and the path is left untouched.
            if(emf.Path != null && emf.Canvas != null)
            {
                // If there is a pen draw the path
                SKPaint Pen = emf.GetROP2Pen();
                if(Pen != null)
                    emf.Canvas.DrawPath(emf.Path, Pen);

                // Finally dispose of the path
                emf.Path.Dispose();
                emf.Path = null;
            }
        }

        public override string ToString()
        {
            return "Draw EMF Path = " + this.Bounds.ToString();
        }
    }
}
