using EVRALIX.Draw.EMF;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_SAVEDC Record
    /// https://msdn.microsoft.com/en-us/library/cc241379.aspx
    /// </summary>
    public class EMR_SaveDC : EMFRecord
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_SAVEDC;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        public EMR_SaveDC(EMFReader reader, int Length)
        {
            // Determine the amount of the record that has been read
            int offset = 8;

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // Only the 8-byte header is counted; every further byte is skipped unread.
                reader.ReadBytes(Length - offset);
            }
        }

        /// <summary>
        /// renders this instance using the specified EMF image
        /// </summary>
        /// <param name="emf">The EMF image.</param>
        public override void Render(EMFImage emf)
        {
            // Pairs with RestoreDC through EMFImage; the order of these records decides what is
            // restored.
            emf.SaveDC();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "Save DC";
        }
    }
}
