using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_POLYPOLYLINE16 Record
    /// https://msdn.microsoft.com/en-us/library/cc241240.aspx
    /// </summary>
    public class EMR_PolyPolyLine16 : EMR_AbstractPolyPolyLine
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_POLYPOLYLINE16;

          /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        /// <param name="emf">The EMF image.</param>
        public EMR_PolyPolyLine16(EMFReader reader, int Length, EMFImage emf)
        {
            // Retrieve the Rectangle data from the stream
            Bounds = reader.ReadRectangle();
            int countpolys = reader.ReadInt32();
            // The total is read only to advance the stream; each polyline's own count is checked
            // instead.
            int totalpoints = reader.ReadInt32();

            // The point list must fit inside the record
            if (countpolys < 0 || countpolys > (Length - 32) / 4)
            {
                countpolys = 0;
            }

            // create an array of the number of points in each polygon
            int[] pointlist = new int[countpolys];
            int offset;
            for (int i = 0; i < countpolys; i++)
            {
                pointlist[i] = reader.ReadInt32();
            }

            offset = 32 + (countpolys * 4);
            // 16-bit points take 4 bytes, so oversized counts become 0 before reading.
            LimitPointCounts(pointlist, (long)Length - offset, 4);

            // read points for each poly, using read point S (16-bit ops)
            Points = new SKPointI[countpolys][];
            for (int i = 0; i < countpolys; i++)
            {
                Points[i] = reader.ReadPointSArray(pointlist[i]);
                emf.UpdatePointArray(Points[i]);
                // offset follows the bytes consumed, so the final skip lands on the next record.
                offset += (pointlist[i] * 4);
            }

            // If we didn't use all the bytes, then let's eat the rest
            if (offset < Length)
            {
                reader.ReadBytes(Length - offset);
            }
        }

        /// <summary>
        /// Counts are checked in order against the bytes left. A negative or oversized count
        /// becomes 0, and later counts are still tried. For example, with 20 bytes and size 4,
        /// counts [3, 3] become [3, 0].
        /// </summary>
        private static void LimitPointCounts(int[] pointlist, long available, int pointSize)
        {
            for (int i = 0; i < pointlist.Length; i++)
            {
                if (pointlist[i] < 0 || (long)pointlist[i] * pointSize > available)
                {
                    pointlist[i] = 0;
                }
                available -= (long)pointlist[i] * pointSize;
            }
        }
    }
}
