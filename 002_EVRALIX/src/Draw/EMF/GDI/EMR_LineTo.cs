using System;
using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_LINETO Record
    /// https://msdn.microsoft.com/en-us/library/cc231227.aspx
    /// </summary>
    public class EMR_LineTo : EMFRecord
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_LINETO;

        /// <summary>
        /// Gets or sets the end point.
        /// </summary>
        /// <value>
        /// The end point.
        /// </value>
        public SKPointI EndPoint { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        /// <param name="emf">The EMF image.</param>
        public EMR_LineTo(EMFReader reader, int Length, EMFImage emf)
        {
            // Retrieve the EndPoint data from the stream
            EndPoint = reader.ReadPointL();
            // Extents are grown at parse time, so they cover this endpoint before anything is
            // rendered.
            emf.UpdateBounds(EndPoint);

            // Determine the amount of the record that has been read
            int offset = 16;

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // 16 bytes are the 8-byte header plus one 8-byte point.
                reader.ReadBytes(Length - offset);
            }
        }

        /// <summary>
        /// renders this instance using the specified EMF image
        /// </summary>
        /// <param name="emf">The EMF image.</param>
        public override void Render(EMFImage emf)
        {
            // Convert the endpoint
            SKPointI tempEnd = new SKPointI(EndPoint.X, EndPoint.Y);

            // While a path is open, the line goes into the path instead of being drawn.
            if (emf.Path != null)
            {
                // An empty path gets a MoveTo to the current position, so its first segment
                // starts there.
                if (emf.Path.Points.Length > 0)
                {
                    // Check if the current point is the same as the last point in the path
                    var lastPoint = emf.Path.Points[emf.Path.Points.Length - 1];
                    // If the current position moved since the last path point, a new contour
                    // starts there. This keeps the line anchored at CurrentPosition.
                    if (lastPoint != emf.CurrentPosition)
                    {
                        emf.Path.MoveTo(emf.CurrentPosition.X, emf.CurrentPosition.Y);
                    }
                }
                else
                {
                    emf.Path.MoveTo(emf.CurrentPosition.X, emf.CurrentPosition.Y);
                }

                // Add a line to the current Path Object
                emf.Path.LineTo(tempEnd.X, tempEnd.Y);
            }
            else
            {
                // Create a line and draw it to the canvas
                emf.Canvas?.DrawLine(emf.CurrentPosition.X, emf.CurrentPosition.Y, tempEnd.X, tempEnd.Y, emf.CurrentPen);
            }

            // Set the temporary end to the new current position
            emf.CurrentPosition = tempEnd;
        }

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("Set Line To {0}", EndPoint.ToString());
        }
    }
}
