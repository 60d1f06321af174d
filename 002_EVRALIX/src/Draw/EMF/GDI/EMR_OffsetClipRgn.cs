using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_OFFSETCLIPRGN Record
    /// https://msdn.microsoft.com/en-us/library/cc241169.aspx
    /// </summary>
    public class EMR_OffsetClipRgn : EMFRecord
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_OFFSETCLIPRGN;

        /// <summary>
        /// Gets or sets the amount to offset the clipping region.
        /// </summary>
        /// <value>
        /// The offset.
        /// </value>
        public SKPointI Offset { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        public EMR_OffsetClipRgn(EMFReader reader, int Length)
        {
            // Retrieve the Point data from the stream
            Offset = reader.ReadPointL();

            // Determine the amount of the record that has been read
            int offset = 16;

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // 16 bytes are the 8-byte header plus the 8-byte offset.
                reader.ReadBytes(Length - offset);
            }
        }
        
        /// <summary>
        /// renders this instance using the specified EMF image
        /// </summary>
        /// <param name="emf">The EMF image.</param>
        public override void Render(EMFImage emf)
        {
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Reports the offset as read from the record.
            return "Offset Clipping Region = " + Offset.ToString();
        }
    }
}
