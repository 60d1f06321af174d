using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_EXTTEXTOUTA Record
    /// https://msdn.microsoft.com/en-us/library/cc231215.aspx
    /// </summary>
    public class EMR_ExtTextOutA : EMR_AbstractTextOut
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_EXTTEXTOUTA;

         /// <summary>
        /// Initializes a new instance of the <see cref="EMR_ExtTextOutA"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="length">The length.</param>
        public EMR_ExtTextOutA(EMFReader reader, int length) : base(reader)
        {
            // EMRText data starts after: RecordHeader(8) + Bounds(16) + GraphicsMode(4) + 
            //                            ExScale(4) + EyScale(4) = 36
            int EMRTextOffset = 36;
            // Process the EmrText object
            EmrText = new EMRText(reader, length, ref EMRTextOffset, EncodingType.ASCII);
        }
    }
}
