using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_POLYPOLYGON Record
    /// https://msdn.microsoft.com/en-us/library/cc241233.aspx
    /// </summary>
    public class EMR_PolyPolygon : EMR_AbstractPolyPolygon
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_POLYPOLYGON;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        /// <param name="emf">The EMF image.</param>
        public EMR_PolyPolygon(EMFReader reader, int Length, EMFImage emf)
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

            offset = 32 + (numOfPolys * 4); //32 byte header, plus 1 long per point list, plus 8 bytes per point.
            // Counts that would overrun the record become 0 before any points are read.
            LimitPointCounts(pointlist, (long)Length - offset, 8);

            // read points for each polygon
            Points = new SKPointI[numOfPolys][];
            for (int i = 0; i < numOfPolys; i++)
            {
                Points[i] = reader.ReadPointLArray(pointlist[i]);
                emf.UpdatePointArray(Points[i]);
                // offset follows the bytes consumed, so the final skip lands on the next record.
                offset += (pointlist[i] * 8);
            }

            // If we didn't use all the bytes, then let's eat the rest
            if (offset < Length)
            {
                reader.ReadBytes(Length - offset);
            }
        }

        /// <summary>
        /// Counts are checked in order against the bytes left. A negative or oversized count
        /// becomes 0, and later counts are still tried. For example, with 40 bytes and size 8,
        /// counts [3, 3, 1] become [3, 0, 1]. Multiplying as long avoids int overflow.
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
