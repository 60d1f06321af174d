using SkiaSharp;


namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Class for the MS-EMF file.  This class implements a portion of the specification for the EMR_*
    /// abstract records.
    /// </summary>
    public abstract class EMR_AbstractShape : EVRALIX.Draw.EMF.EMFRecord
    {
        #region Properties

        /// <summary>
        /// Bounds are stored as read; rendering uses only Points.
        /// </summary>
        public SKRectI Bounds { get; set; }
        /// <summary>
        /// Starts as an empty array so Points.Length is safe before a reader fills it.
        /// </summary>
        public SKPointI[] Points { get; set; } = System.Array.Empty<SKPointI>();

        #endregion Properties

    } // class EMR_AbstractShape
} // namespace
