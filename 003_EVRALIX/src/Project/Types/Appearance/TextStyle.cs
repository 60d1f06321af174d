using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Appearance
{
    /// <summary>
    /// The text can be styled to be bold, italic, or underlined.
    /// </summary>
    [Flags]
    public enum TextStyle : byte
    {
        /// <summary>
        /// No style.
        /// </summary>
        [StringValue("None")]
        None = 0,

        /// <summary>
        /// The text is bold.
        /// </summary>
        [StringValue("Bold")]
        Bold = 1,

        /// <summary>
        /// The text is italic.
        /// </summary>
        [StringValue("Italic")]
        Italic = 2,

        /// <summary>
        /// The text is underlined.
        /// </summary>
        [StringValue("Underline")]
        Underline = 4,
    }
}
