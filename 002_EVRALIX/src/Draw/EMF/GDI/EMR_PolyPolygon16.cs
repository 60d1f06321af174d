using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_POLYPOLYGON16 Record
    /// https://msdn.microsoft.com/en-us/library/cc241234.aspx
    /// </summary>
    public class EMR_PolyPolygon16 : EMR_AbstractPolyPolygon
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_POLYPOLYGON16;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        /// <param name="emf">The EMF image.</param>
        public EMR_PolyPolygon16(EMFReader reader, int Length, EMFImage emf)
        {
            // Retrieve the Rectangle data from the stream
            Bounds = reader.ReadRectangle();

            int numOfPolys = reader.ReadInt32();
            // The total is read only to advance the stream; each polygon's own count is checked
            // instead.
            int totalpolypoints = reader.ReadInt32();

            // The point list must fit inside the record
            if (numOfPolys < 0 || numOfPolys > (Length - 32) / 4)
            {
                numOfPolys = 0;
            }

            // create an array of the number of points in each polygon
            int[] pointlist = new int[numOfPolys];
            int offset;
            for (int i = 0; i < numOfPolys; i++)
            {
                pointlist[i] = reader.ReadInt32();
            }

            offset = 32 + (numOfPolys * 4);
            // 16-bit points take 4 bytes, so oversized counts become 0 before reading.
            LimitPointCounts(pointlist, (long)Length - offset, 4);

            // read points for each polygon (16-bit points, so each point is 4 bytes)
            Points = new SKPointI[numOfPolys][];
            for (int i = 0; i < numOfPolys; i++)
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
