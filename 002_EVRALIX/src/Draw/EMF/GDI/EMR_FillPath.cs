using EVRALIX.Draw.EMF;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_FILLPATH Record
    /// https://msdn.microsoft.com/en-us/library/cc231211.aspx
    /// </summary>
    public class EMR_FillPath : EMFRecord
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_FILLPATH;

        /// <summary>
        /// Gets or sets the Bounds.
        /// </summary>
        /// <value>
        /// The Bounds.
        /// </value>
        public SkiaSharp.SKRectI Bounds { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        public EMR_FillPath(EMFReader reader, int Length)
        {
            // Retrieve the Bounds data from the stream
            Bounds = reader.ReadRectangle();

            // Determine the amount of the record that has been read
            int offset = 24;

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // 24 bytes are the 8-byte header plus the 16-byte bounds. The bounds are kept, but
                // Render does not use them.
                reader.ReadBytes(Length - offset);
            }
        }

        /// <summary>
        /// renders this instance using the specified EMF image
        /// </summary>
        /// <param name="emf">The EMF image.</param>
        public override void Render(EMFImage emf)
        {
            // Without a path or canvas the path is kept, so a later record can still use it.
            if (emf.Path == null || emf.Canvas == null)
            {
                return;
            }

            // Close the path to ensure all figures are completed
            emf.Path.Close();

            // Fill the constructed path with the current brush
            if (emf.CurrentBrush != null)
            {
                // With a null brush nothing is filled, but the path is still discarded below. This
                // is because Close only finishes the last figure; it does not preserve the path.
                emf.Canvas.DrawPath(emf.Path, emf.CurrentBrush);
            }

            // Clear the path for future use
            emf.Path = null;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "Fill Path";
        }
    }
}
