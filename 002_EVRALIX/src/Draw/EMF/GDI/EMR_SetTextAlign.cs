/*
 * Reads a text alignment flag word and stores it raw, copying it into the image's alignment state
 * on render. The static fields name the individual flag values.
 */
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    public class EMR_SetTextAlign : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_SETTEXTALIGN;

        public static readonly uint TA_NOUPDATECP = 0;

        /// <summary>
        /// Values combine as bits, so 30 is TA_BASELINE plus TA_CENTER. TA_CENTER (6) contains
        /// TA_RIGHT's bit (2), so a mask test for right alignment also matches centered text.
        /// </summary>
        public static readonly int TA_LEFT = 0;
        public static readonly int TA_TOP = 0;
        public static readonly int TA_UPDATECP = 1;
        public static readonly int TA_RIGHT = 2;
        public static readonly int TA_CENTER = 6;
        public static readonly int TA_BOTTOM = 8;
        public static readonly int TA_BASELINE = 24;
        public static readonly int TA_RTLREADING = 256;
        public static readonly int VTA_TOP = 0;
        public static readonly int VTA_RIGHT = 0;
        public static readonly int VTA_BOTTOM = 2;
        public static readonly int VTA_CENTER = 6;
        public static readonly int VTA_LEFT = 8;
        public static readonly int VTA_BASELINE = 24;

        /// <summary>
        /// No flag is decoded here, and the full value passes through unchanged.
        /// </summary>
        public int TextAlignment { get; set; }

        public EMR_SetTextAlign(EMFReader reader, int Length)
        {
            this.TextAlignment = reader.ReadInt32();

            int bytesInRecord = 12;
            if (bytesInRecord < Length)
            {
                reader.ReadBytes(Length - bytesInRecord);
            }
        }

        public override void Render(EMFImage emf)
        {
            emf.TextAligment = this.TextAlignment;
        }

        public override string ToString()
        {
            return "Set Text Align = " + this.TextAlignment.ToString();
        }
    }
}
