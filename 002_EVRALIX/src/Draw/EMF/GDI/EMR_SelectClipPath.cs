using EVRALIX.Draw.EMF;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_SELECTCLIPPATH Record
    /// https://msdn.microsoft.com/en-us/library/cc231478.aspx
    /// </summary>
    public class EMR_SelectClipPath : EMFRecord
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_SELECTCLIPPATH;

        /// <summary>
        /// Gets or sets the mode used to combine the clipping region with the current clipping region.
        /// </summary>
        /// <value>
        /// The mode.
        /// </value>
        public RegionMode RegionMode { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        public EMR_SelectClipPath(EMFReader reader, int Length)
        {
            // Retrieve the data from the stream
            RegionMode = (RegionMode)reader.ReadInt32();

            // Determine the amount of the record that has been read
            int offset = 12;

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // 12 bytes are the 8-byte header plus the 4-byte mode.
                reader.ReadBytes(Length - offset);
            }
        }

        /// <summary>
        /// Intersects with the open path, whatever RegionMode holds, after COPY has first taken
        /// the earlier clip back. The path is left in place.
        /// </summary>
        public override void Render(EMFImage emf)
        {
            if (emf.Path == null || emf.Canvas == null)
            {
                return;
            }

            // COPY replaces the clip, so the earlier one is taken back before the path is intersected.
            if (RegionMode == RegionMode.COPY) emf.ResetClip();

            // The clip is antialiased, and intersection can only narrow it.
            emf.Canvas.ClipPath(emf.Path, SkiaSharp.SKClipOperation.Intersect, true);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "Select Clipping Path";
        }
    }
}
