using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_POLYBEZIERTO Record
    /// </summary>
    public class EMR_PolyBezierTo : EMR_PolyBezier
    {
        /// <summary>
        /// The layout and parsing are exactly those of the base class; only RecordType differs.
        /// </summary>
        public EMR_PolyBezierTo(EMFReader reader, int Length, EMFImage emf) : base(reader, Length, emf) { }
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_POLYBEZIERTO;
    }
}
