using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_INTERSECTCLIPRECT Record
    /// https://msdn.microsoft.com/en-us/library/cc231249.aspx
    /// </summary>
    public class EMR_IntersectClipRect : EMFRecord
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_INTERSECTCLIPRECT;

        /// <summary>
        /// Gets or sets the Bounds.
        /// </summary>
        /// <value>
        /// The Rectangle.
        /// </value>
        public SKRectI Bounds { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        public EMR_IntersectClipRect(EMFReader reader, int Length)
        {
            // Retrieve the Rectangle data from the stream
            Bounds = reader.ReadRectangle();

            // Determine the amount of the record that has been read
            int offset = 24;

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // 24 bytes are the 8-byte header plus the 16-byte rectangle.
                reader.ReadBytes(Length - offset);
            }
        }
        
        /// <summary>
        /// renders this instance using the specified EMF image
        /// </summary>
        /// <param name="emf">The EMF image.</param>
        public override void Render(EMFImage emf)
        {
            if (emf.Canvas == null)
            {
                return;
            }

            // Width and Height rebuild the same edges as Bounds. Intersect can only narrow the
            // clip, and it is antialiased.
            emf.Canvas.ClipRect(SKRect.Create(Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height), SKClipOperation.Intersect, true);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Reports the rectangle as read, before any transform.
            return "Intersect Clipping Rectangle = " + Bounds.ToString();
        }
    }
}
