using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_POLYLINETO Record
    /// https://msdn.microsoft.com/en-us/library/cc241228.aspx
    /// </summary>
    public class EMR_PolyLineTo : EMR_PolyLine
    {
        /// <summary>
        /// The layout and parsing are exactly those of the base class; only RecordType differs.
        /// </summary>
        public EMR_PolyLineTo(EMFReader reader, int Length, EMFImage emf) : base(reader, Length, emf) { }
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_POLYLINETO;
    }
}
