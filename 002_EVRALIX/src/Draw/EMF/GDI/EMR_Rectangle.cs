using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_RECTANGLE Record
    /// https://msdn.microsoft.com/en-us/library/cc241265.aspx
    /// </summary>
    public class EMR_Rectangle : EMFRecord
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_RECTANGLE;

        /// <summary>
        /// Gets or sets the bounding rectangle.
        /// </summary>
        /// <value>
        /// The box.
        /// </value>
        public SKRectI Box { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        /// <param name="emf">The EMF image.</param>
        public EMR_Rectangle(EMFReader reader, int Length, EMFImage emf)
        {
            // Retrieve the Rectangle data from the stream
            Box = reader.ReadRectangle();
            // Both corners grow the extents at parse time, so the whole box is covered.
            emf.UpdateBounds(new SKPointI(Box.Left, Box.Top));
            emf.UpdateBounds(new SKPointI(Box.Right, Box.Bottom));

            // Determine the amount of the record that has been read
            int offset = 24;

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // 24 bytes are the 8-byte header plus the 16-byte box.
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

            // Draw rectangle with fill color if not transparent (Windows fills even with NULL_PEN)
            if (emf.CurrentBrush != null && emf.CurrentBrush.Color != SKColors.Transparent)
            {
                // The fill is drawn before the outline, so the outline stays on top. A transparent
                // or null brush skips the fill.
                emf.Canvas.DrawRect(new SKRect(Box.Left, Box.Top, Box.Right, Box.Bottom), emf.CurrentBrush);
            }

            // Draw outline with pen if pen is not null (skip if NULL_PEN for rectangles)
            if (emf.CurrentPen != null)
            {
                // Get the pen for ROP2 mode
                var pen = emf.GetROP2Pen();
                // GetROP2Pen may give no pen, in which case no outline is drawn even though
                // CurrentPen is set.
                if (pen != null)
                {
                    emf.Canvas.DrawRect(new SKRect(Box.Left, Box.Top, Box.Right, Box.Bottom), pen);
                }
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "Draw Rectangle = " + Box.ToString();
        }
    }
}
