using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_POLYGON16 Record
    /// https://msdn.microsoft.com/en-us/library/cc241222.aspx
    /// </summary>
    public class EMR_Polygon16 : EMR_AbstractPolygon
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_POLYGON16;

         /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        /// <param name="emf">The EMF image.</param>
        public EMR_Polygon16(EMFReader reader, int Length, EMFImage emf)
        {
            // Retrieve the Rectangle data from the stream
            Bounds = reader.ReadRectangle();

            // The count comes from the file and is range-checked before reading.
            int countpts = reader.ReadInt32();

            // The points must fit inside the record
            if (countpts < 0 || countpts > (Length - 28) / 4)
            {
                countpts = 0;
            }

            Points = reader.ReadPointSArray(countpts);
            // Extents are grown at parse time.
            emf.UpdatePointArray(Points);

            // Determine the amount of the record that has been read
            int offset = 28 + (countpts * 4);

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // Skips the rest, including the whole body when the count was rejected.
                reader.ReadBytes(Length - offset);
            }
        }
    }
}
