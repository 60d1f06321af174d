namespace EVRALIX.Draw.EMF.GDI
{
    using SkiaSharp;

    /// <summary>
    /// Class for the MS-EMF file.  This class implements a portion of the specification for the 
    /// EMR_*POLYPOLYGON and EMR_*POLYPOLYLINE abstract records.
    /// </summary>
    public abstract class EMR_AbstractPolyShape : EVRALIX.Draw.EMF.EMFRecord
    {
        #region Properties

        /// <summary>
        /// Bounds are stored as read and are not used for drawing in these classes.
        /// </summary>
        public SKRectI Bounds { get; set; }
        /// <summary>
        /// Each inner array is one polygon or polyline; the outer array starts empty so Length
        /// checks never meet null.
        /// </summary>
        public SKPointI[][] Points { get; set; } = System.Array.Empty<SKPointI[]>();

        #endregion Properties

    } // class EMR_AbstractPolyShape
} // namespace
