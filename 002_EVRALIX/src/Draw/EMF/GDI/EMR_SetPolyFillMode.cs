/*
 * Reads a polygon fill mode and converts it to the matching SkiaSharp fill type, which rendering
 * copies into the image state.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetPolyFillMode : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETPOLYFILLMODE;
        public SKPathFillType PolyFillMode { get; set; }

        public EMR_SetPolyFillMode(EMFReader reader, int Length)
        {
            // A value of 1 selects even-odd filling, and every other value, including unknown
            // ones, falls back to winding.
            this.PolyFillMode = (reader.ReadInt32() == 1 ? SKPathFillType.EvenOdd : SKPathFillType.Winding);

            int bytesInRecord = 12;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            emf.PolyFillMode = this.PolyFillMode;
        }

        public override string ToString()
        {
            return "Set PolyFillMode = " + this.PolyFillMode.ToString();
        }
    }
}
