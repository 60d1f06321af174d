using System;
using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_SETBKCOLOR Record
    /// https://msdn.microsoft.com/en-us/library/cc231913.aspx
    /// </summary>
    public class EMR_SetBkColor : EMFRecord
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_SETBKCOLOR;

        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        /// <value>
        /// The color of the background.
        /// </value>
        public SKColor BackgroundColor { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        public EMR_SetBkColor(EMFReader reader, int Length)
        {
            // Retrieve the data from the stream
            BackgroundColor = reader.ReadColorRef();

            // Determine the amount of the record that has been read
            int offset = 12;

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // 12 bytes are the 8-byte header plus the 4-byte COLORREF.
                reader.ReadBytes(Length - offset);
            }
        }

        /// <summary>
        /// renders this instance using the specified EMF image
        /// </summary>
        /// <param name="emf">The EMF image.</param>
        public override void Render(EMFImage emf)
        {
            // Only stored; text and other drawing read it later.
            emf.BackgroundColor = BackgroundColor;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Shows the colour after conversion by ReadColorRef.
            return "Set BackgroundColor Color = " + BackgroundColor.ToString();
        }
    }
}
