using EVRALIX.Draw.EMF;
using System;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// EMR_SCALEVIEWPORTEXTEX Record
    /// https://msdn.microsoft.com/en-us/library/cc241761.aspx
    /// </summary>
    public class EMR_ScaleViewPortExtEx : EMFRecord
    {
        /// <summary>
        /// Gets the type of EMF record.
        /// </summary>
        /// <value>
        /// The type of the record.
        /// </value>
        public override RecordType RecordType => RecordType.EMR_SCALEVIEWPORTEXTEX;

        /// <summary>
        /// Gets or sets X-Dimension Factor.
        /// </summary>
        /// <value>
        /// The x scale.
        /// </value>
        public float XScale { get; set; }

        /// <summary>
        /// Gets or sets Y-Dimension Factor.
        /// </summary>
        /// <value>
        /// The y scale.
        /// </value>
        public float YScale { get; set; }

        /// <summary>
        /// Gets or sets the x-Dimension of the x-Axis Multiplicand.
        /// </summary>
        /// <value>
        /// The x number.
        /// </value>
        public int XNum { get; set; }

        /// <summary>
        /// Gets or sets x-Dimension of the x-Axis Divisor.
        /// </summary>
        /// <value>
        /// The x den.
        /// </value>
        public int XDen { get; set; }

        /// <summary>
        /// Gets or sets the y-Dimension of the y-Axis Multiplicand.
        /// </summary>
        /// <value>
        /// The y number.
        /// </value>
        public int YNum { get; set; }

        /// <summary>
        /// Gets or sets the y-Dimension of the y-Axis Divisor.
        /// </summary>
        /// <value>
        /// The y den.
        /// </value>
        public int YDen { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="Length">The length.</param>
        public EMR_ScaleViewPortExtEx(EMFReader reader, int Length)
        {
            // Retrieve the data from the stream
            XScale = (float)reader.ReadInt32() / reader.ReadInt32();
            // Each scale is numerator over denominator, in read order. For example, 3 and 2 give
            // 1.5. The division is in float, so a zero denominator gives infinity or NaN instead
            // of throwing.
            YScale = (float)reader.ReadInt32() / reader.ReadInt32();
            // Determine the amount of the record that has been read
            int offset = 24;

            // If there is more to this record than we need, eat the surplus bytes
            if (offset < Length)
            {
                // 24 bytes are the 8-byte header plus four 4-byte integers.
                reader.ReadBytes(Length - offset);
            }
        }
        
        /// <summary>
        /// renders this instance using the specified EMF image
        /// </summary>
        /// <param name="emf">The EMF image.</param>
        public override void Render(EMFImage emf)
        {
            // Without a canvas the scale is not kept anywhere.
            if (emf.Canvas == null)
            {
                return;
            }

            // Apply the scale to the viewport
            emf.Canvas.Scale(XScale, YScale);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("Scale ViewPort {0}, {1}", XScale, YScale);
        }
    }
}
