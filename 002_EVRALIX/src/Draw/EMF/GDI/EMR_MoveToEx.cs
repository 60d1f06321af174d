using System;
using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_MOVETOEX Record
    /// https://msdn.microsoft.com/en-us/library/cc241169.aspx
    /// </summary>
    public class EMR_MoveToEx : EMFRecord
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_MOVETOEX;

        /// <summary>
        /// Gets or sets the Offset.
        /// </summary>
        /// <value>
        /// The Offset.
        /// </value>
        public SKPointI Offset { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        public EMR_MoveToEx(EMFReader reader, int Length, EMFImage emf)
        {
            // Retrieve the Point data from the stream
            Offset = reader.ReadPointL();
            // Extents are grown at parse time, so they cover this point before rendering.
            emf.UpdateBounds(Offset);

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
            // Get the Current point
            SKPointI ptCurrent = new SKPointI(Offset.X, Offset.Y);

            // Inside an open path this starts a new contour. Outside a path, only the current
            // position changes.
            if (emf.Path != null)
            {
                // Call a MOVETO on the current path
                emf.Path.MoveTo(ptCurrent.X, ptCurrent.Y);
            }

            // Update the current position
            emf.CurrentPosition = ptCurrent;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "Set Current Position = " + Offset.ToString();
        }
    }
}
