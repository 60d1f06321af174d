using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_POLYBEZIER16 Record
    /// https://msdn.microsoft.com/en-us/library/cc241220.aspx
    /// </summary>
    public class EMR_PolyBezier16 : EMR_AbstractBezier
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_POLYBEZIER16;

         /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        /// <param name="emf">The EMF image.</param>
        public EMR_PolyBezier16(EMFReader reader, int Length, EMFImage emf)
        {
            // Retrieve the Rectangle data from the stream
            Bounds = reader.ReadRectangle();

            // The count comes from the file and is range-checked before reading.
            int countpoints = reader.ReadInt32();

            // The points must fit inside the record
            if (countpoints < 0 || countpoints > (Length - 28) / 4)
            {
                countpoints = 0;
            }

            Points = reader.ReadPointSArray(countpoints);
            // Extents are grown at parse time.
            emf.UpdatePointArray(Points);

            // Determine the amount of the record that has been read
            int offset = 28 + (countpoints * 4);

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // Skips the rest, including the whole body when the count was rejected.
                reader.ReadBytes(Length - offset);
            }
        }
    }
}
