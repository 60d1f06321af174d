using System;
using EVRALIX.Draw.EMF;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_SETBKMODE Record
    /// https://msdn.microsoft.com/en-us/library/cc231915.aspx
    /// </summary>
    public class EMR_SetBkMode : EMFRecord
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_SETBKMODE;

        /// <summary>
        /// Gets or sets the background mode.
        /// </summary>
        /// <value>
        /// The drawing mode.
        /// </value>
        public BackgroundMode BackgroundMode { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        public EMR_SetBkMode(EMFReader reader, int Length)
        {
            // Retrieve the data from the stream
            BackgroundMode = (BackgroundMode)reader.ReadInt32();

            // Determine the amount of the record that has been read
            int offset = 12;

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // 12 bytes are the 8-byte header plus the 4-byte mode.
                reader.ReadBytes(Length - offset);
            }
        }

        /// <summary>
        /// renders this instance using the specified EMF image
        /// </summary>
        /// <param name="emf">The EMF image.</param>
        public override void Render(EMFImage emf)
        {
            // Only stored; later drawing consults it.
            emf.BackgroundMode = this.BackgroundMode;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // An undefined mode prints as its number.
            return "Set BackgroundMode = " + this.BackgroundMode.ToString();
        }
    }
}
