/*
 * Fills and then outlines the path built up on the image, after which the path is disposed and
 * cleared.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_StrokeAndFillPath : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_STROKEANDFILLPATH;

        public SKRectI Bounds { get; set; }

        public EMR_StrokeAndFillPath(EMFReader reader, int Length)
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
            // With no path or no canvas, the record does nothing and any existing path stays in
            // place.
            if (emf.Path != null && emf.Canvas != null)
            {
                // Close the Path making it a polygon
                emf.Path.Close();

                // Fill the closed path
                if (emf.CurrentBrush != null)
                {
                    emf.Canvas.DrawPath(emf.Path, emf.CurrentBrush);
                }

                // Stroke the path
                if (emf.CurrentPen != null)
                {
                    // The outline uses the paint from GetROP2Pen, and a null result skips stroking
                    // even when a pen is selected.
                    SKPaint Pen = emf.GetROP2Pen();
                    if (Pen != null)
                        emf.Canvas.DrawPath(emf.Path, Pen);
                }

                // Finally dispose of the path
                emf.Path.Dispose();
                emf.Path = null;
            }
        }

        public override string ToString()
        {
            return "Draw and Fill Path";
        }

    }
}
