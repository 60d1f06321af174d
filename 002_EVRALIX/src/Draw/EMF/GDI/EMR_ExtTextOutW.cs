using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_EXTTEXTOUTW Record
    /// https://msdn.microsoft.com/en-us/library/cc231217.aspx
    /// </summary>
    public class EMR_ExtTextOutW : EMR_AbstractTextOut
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_EXTTEXTOUTW;

         /// <summary>
        /// Initializes a new instance of the <see cref="EMR_ExtTextOutW"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="length">The length.</param>
        public EMR_ExtTextOutW(EMFReader reader, int length) : base(reader)
        {
            // EMRText data starts after: RecordHeader(8) + Bounds(16) + GraphicsMode(4) + 
            //                            ExScale(4) + EyScale(4) = 36
            int EMRTextOffset = 36;
            // Process the EmrText object
            EmrText = new EMRText(reader, length, ref EMRTextOffset, EncodingType.UTF16);
        }
        
    }
}
