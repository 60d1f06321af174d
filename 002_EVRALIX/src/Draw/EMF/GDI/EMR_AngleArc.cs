using SkiaSharp;


namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// This record type specifies an arc defined by drawing a line from the current position to the starting point of 
    /// the arc before drawing the arc. The arc is then drawn, using the current arc direction, along the circumference
    /// of an imaginary circle defined by the specified center and radius. The line used to draw the arc is drawn using 
    /// the logical pen selected into the playback device context and is transformed by the current world-to-device 
    /// transform. The arc is not filled.
    /// </summary>
    public class EMR_AngleArc : EMR_AbstractArc
    {
        #region EMRecord Overrides

        public override RecordType RecordType => RecordType.EMR_ANGLEARC;

        #endregion EMRecord Overrides

        #region Constructor

        /// <summary>
        /// Reads an EMR_ANGLEARC from the input stream.
        /// </summary>
        /// <remarks>
        /// Reads an EMR_ANGLEARC 2.3.5.2.
        /// </remarks>
        public EMR_AngleArc(EMFReader reader, int Length)
        {
            // The centre and radius define a square box: centre (10,20) with radius 5 gives
            // (5,15)-(15,25).
            SKPointI p = reader.ReadPointL();
            int nRadius = reader.ReadInt32();

            Box = new SKRectI(p.X - nRadius, p.Y - nRadius, p.X + nRadius, p.Y + nRadius);
            // The start angle is mirrored as 360 minus the stored value, so a stored 30 becomes
            // 330.
            StartAngle = 360 - (int)reader.ReadSingle();  // EMR_ARCTO is ALWAYS counter clockwise
            SweepAngle = (int)reader.ReadSingle();
            // Moving the start back by the sweep makes the same arc run the other way: start 330,
            // sweep 60 gives 270.
            StartAngle -= SweepAngle;

            // Any bytes beyond the 28 parsed are skipped so the next record starts at the right
            // offset.
            int nLength = 28;    // Header Length (8) + X(4) + Y(4) + Radius(4) + StartAngle(4) + SweepAngle(4)
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_AngleArc

        #endregion Constructor
    } // class EMR_AngleArc
} // namespace
