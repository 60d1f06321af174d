using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated type for the image position.
    /// </summary>
    public enum ImagePosition : byte
    {
        /// <summary>
        /// The image position is on the right side of the text.
        /// </summary>
        [StringValue("RIGHT"), DisplayValue("Right")]
        Right,

        /// <summary>
        /// The image position is on the left side of the text.
        /// </summary>
        [StringValue("LEFT"), DisplayValue("Left")]
        Left,

        /// <summary>
        /// The image position is on the top side of the text.
        /// </summary>
        [StringValue("TOP"), DisplayValue("Top")]
        Top,

        /// <summary>
        /// The image position is on the bottom side of the text.
        /// </summary>
        [StringValue("BOTTOM"), DisplayValue("Bottom")]
        Bottom,
    }
}
