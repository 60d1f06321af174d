/*
 * Captures an EMF image's current position and canvas state so they can be put back later; the
 * constructor saves at once, and Restore reverses that save.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF
{
    public class DeviceContext
    {
        public SKPointI CurrentPosition { get; set; }
        public SKMatrix Transform { get; set; }
        public int SaveCount { get; set; } = 0;


        public DeviceContext(EMFImage image)
        {
            Save(image);
        }

        public void Save(EMFImage image)
        {
            CurrentPosition = image.CurrentPosition;

            if (image.Canvas != null)
            {
                Transform = image.Canvas.TotalMatrix;
                SaveCount = image.Canvas.Save();
            }
        }

        public void Restore(EMFImage image)
        {
            image.CurrentPosition = CurrentPosition;
            // RestoreToCount with the count that Save returned also pops any saves made after it.
            image.Canvas?.RestoreToCount(SaveCount);
        }
    }
}
