namespace EVRALIX.Draw.EMF.GDI
{
    using SkiaSharp;

    /// <summary>
    /// Class for the MS-EMF file.  This class implements the specification for the EMR_ARC
    /// abstract record.
    /// </summary>
    public class EMR_Arc : EVRALIX.Draw.EMF.GDI.EMR_AbstractArc
    {
        #region EMRecord Overrides

        public override RecordType RecordType => RecordType.EMR_ARC;

        #endregion EMRecord Overrides

        #region Constructor

        /// <summary>
        /// Reads an EMR_ARC from the input stream.
        /// </summary>
        /// <remarks>
        /// This record specifies an elliptical arc. The center point of the arc is the center point of the rectangle 
        /// defined by the Box. The start point of the arc is the intersection of the ray from the center point through 
        /// the arc start point and the ellipse. The end point of the arc is defined similarly using the endpoint of the 
        /// arc. The arc is drawn in a counter clockwise direction. Record declared in 2.3.5.3.
        /// </remarks>
        public EMR_Arc(EMFReader reader, int Length)
        {
            // The box must be read first because the centre is taken from it before the two ray
            // points.
            Box = reader.ReadRectangle();

            // The centre uses float halves so an odd width keeps the .5, e.g. a width of 11 from 0
            // gives 5.5.
            SKPoint p2 = new SKPoint((Box.Left + (Box.Width / 2.0f)), (Box.Top + (Box.Height / 2.0f)));
            SKPointI p1 = reader.ReadPointL();
            SKPointI p3 = reader.ReadPointL();

            // WINDOWS GDI draws Counter Clockwise so distance between the angles is
            // X1 - X0.
            StartAngle = EVRALIX.Draw.EMF.GDI.EMR_AbstractArc.GetAngle(p2, new SKPoint(p1.X, p1.Y));
            // The end angle comes from the second point read, on a ray from the same centre.
            int dEndAngle = EVRALIX.Draw.EMF.GDI.EMR_AbstractArc.GetAngle(p2, new SKPoint(p3.X, p3.Y));
            // Sweep is start minus end, so start 90 and end 30 gives a sweep of 60.
            SweepAngle = StartAngle - dEndAngle;

            // The values we have accumulated so far
            int nLength = 40;    // Header Length (8) + Box(16) + Start(8) + End(8)
            // Bytes past the 40 parsed are skipped to stay aligned with the following record.
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_Arc

        #endregion Constructor

    } // class EMR_Arc
} // namespace
