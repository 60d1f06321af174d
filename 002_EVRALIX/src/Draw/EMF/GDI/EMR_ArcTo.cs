namespace EVRALIX.Draw.EMF.GDI
{
    using SkiaSharp;

    /// <summary>
    /// Class for the MS-EMF file.  This class implements the specification for the EMR_ARCTO
    /// abstract record.
    /// </summary>
    public class EMR_ArcTo : EVRALIX.Draw.EMF.GDI.EMR_AbstractArc
    {
        #region EMRecord Overrides

        public override RecordType RecordType => RecordType.EMR_ARCTO;

        #endregion EMRecord Overrides

        #region Constructor

        /// <summary>
        /// Reads an EMR_ARCTO from the input stream.
        /// </summary>
        /// <remarks>
        /// A device context can contain both a current position and a current arc direction. 
        /// This record defines an elliptical arc that is drawn counterclockwise, and also 
        /// sets the current position to the end of the arc. This record specifies an elliptical arc. 
        /// the center point of the arc is the center point of the rectangle defined by the Box. 
        /// The start point of the arc is the intersection of the ray from the center point through the 
        /// arc start point and the ellipse. The endpoint of the arc is defined similarly using 
        /// the endpoint of the arc. The arc is always drawn in a counterclockwise direction. 
        /// Declared in 2.3.5.5
        /// </remarks>
        public EMR_ArcTo(EMFReader reader, int Length)
        {
            // The box is read first because both ray points are measured from its centre.
            Box = reader.ReadRectangle();

            // The centre keeps fractional halves so odd widths or heights do not shift it.
            SKPoint p2 = new SKPoint((Box.Left + (Box.Width / 2.0f)), (Box.Top + (Box.Height / 2.0f)));
            SKPointI p1 = reader.ReadPointL();
            SKPointI p3 = reader.ReadPointL();

            // WINDOWS GDI draws Counter Clockwise so distance between the angles is
            // X1 - X0.
            StartAngle = EVRALIX.Draw.EMF.GDI.EMR_AbstractArc.GetAngle(p2, new SKPoint(p1.X, p1.Y));
            // The end angle comes from the second point read and uses the same centre as the
            // start.
            int dEndAngle = EVRALIX.Draw.EMF.GDI.EMR_AbstractArc.GetAngle(p2, new SKPoint(p3.X, p3.Y));
            // Sweep is start minus end: start 180 and end 90 give 90; this record does not move
            // the current position.
            SweepAngle = StartAngle - dEndAngle;

            // The values we have accumulated so far
            int nLength = 40;    // Header Length (8) + 16 + 8 + 8
            // Extra bytes past the 40 parsed are skipped so the stream stays aligned.
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_ArcTo

        #endregion Constructor
    } // class EMR_ArcTo
} // namespace
