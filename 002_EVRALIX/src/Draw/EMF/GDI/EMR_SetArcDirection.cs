using EVRALIX.Draw.EMF;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_SETARCDIRECTION Record
    /// https://msdn.microsoft.com/en-us/library/cc241383.aspx
    /// </summary>
    public class EMR_SetArcDirection : EMFRecord
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_SETARCDIRECTION;

        /// <summary>
        /// Gets or sets the direction for drawing arcs, chords, and pies.
        /// </summary>
        /// <value>
        /// The arc direction.
        /// </value>
        public ArcDirection ArcDirection { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        public EMR_SetArcDirection(EMFReader reader, int Length)
        {
            // Retrieve the data from the stream
            ArcDirection = (ArcDirection)reader.ReadInt32();

            // Determine the amount of the record that has been read
            int offset = 12;

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // 12 bytes are the 8-byte header plus the 4-byte direction.
                reader.ReadBytes(Length - offset);
            }
        }

        /// <summary>
        /// renders this instance using the specified EMF image
        /// </summary>
        /// <param name="emf">The EMF image.</param>
        public override void Render(EMFImage emf)
        {
            // Only stored on the image; arcs read it when they are drawn.
            emf.ArcDirection = this.ArcDirection;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // An undefined value prints as its number.
            return "Set Arc Direction = " + this.ArcDirection.ToString();
        }
    }
}
