using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Appearance
{
    /// <summary>
    /// The horizontal justification of the text within the box.
    /// </summary>
    public enum Justification : byte
    {
        /// <summary>
        /// The text along the left hand edge of the box.
        /// </summary>
        [StringValue("Left")]
        Left = 0,

        /// <summary>
        /// The text is centered between the left and right sides of the box.
        /// </summary>
        [StringValue("Center")]
        Center = 1,

        /// <summary>
        /// The text is along the right hand edge of the box.
        /// </summary>
        [StringValue("Right")]
        Right = 2,
    }
}
