/*
 * Reads a transformation matrix and, on render, installs it as the canvas transform.
 */
using SkiaSharp;
using System.Linq;

namespace EVRALIX.Draw.EMF.GDI
{
    internal class EMR_SetWorldTransform : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_MODIFYWORLDTRANSFORM;

        public SKMatrix Transform { get; set; }

        public EMR_SetWorldTransform(EMFReader reader, int Length)
        {
            this.Transform = reader.ReadMatrix();

            int bytesInRecord = 32;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            // Without a canvas nothing happens. Resetting before concatenating makes the record
            // replace the current transform rather than compound with earlier ones.
            if (emf.Canvas != null)
            {
                emf.ResetTransform();
                SKMatrix mat = this.Transform;
                emf.Canvas.Concat(ref mat);
            }
        }

        public override string ToString()
        {
            return "Set World Transform = " + this.Transform.ToString();
        }
    }
}
