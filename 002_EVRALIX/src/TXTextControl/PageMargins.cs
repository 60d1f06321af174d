/*
 * Four page margin values, plus a flag enum that names which of them a change touches. Instances
 * come from the parameterless constructor (all zero), the four-value constructor or the
 * serialization constructor.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EVRALIX.TXTextControl
{
    public class PageMargins
    {
        public enum Attribute
        {
            /// <summary>
            /// One bit per side, so All is 0x1 | 0x2 | 0x4 | 0x8 = 0xF.
            /// </summary>
            Left = 0x00000001,
            Top = 0x00000002,
            Right = 0x00000004,
            Bottom = 0x00000008,
            All = Left | Top | Right | Bottom
        }

        public PageMargins()
        {

        }

        public PageMargins(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// Reads lowercase keys, unlike PageSize, which reads capitalized ones. A missing key makes
        /// SerializationInfo throw.
        /// </summary>
        protected PageMargins(SerializationInfo info, StreamingContext context)
        {
            Left = info.GetDouble("left");
            Top = info.GetDouble("top");
            Right = info.GetDouble("right");
            Bottom = info.GetDouble("bottom");
        }

        /// <summary>
        /// Repaint tells a property grid to redraw all values when this one changes.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        public double Left { get; set; }

        [RefreshProperties(RefreshProperties.Repaint)]
        public double Top { get; set; }

        [RefreshProperties(RefreshProperties.Repaint)]
        public double Right { get; set; }

        [RefreshProperties(RefreshProperties.Repaint)]
        public double Bottom { get; set; }
    }
}
