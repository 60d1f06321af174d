/*
 * Page width and height, with flag bits that name either or both; All is 0x1 | 0x2 = 0x3.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EVRALIX.TXTextControl
{
    public class PageSize
    {
        public enum Attribute
        {
            Width = 0x00000001,
            Height = 0x00000002,
            All = Width | Height
        }

        public PageSize()
        {
        }

        public PageSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Values are read under the keys Width and Height. The parameterless constructor leaves
        /// both at zero.
        /// </summary>
        protected PageSize(SerializationInfo info, StreamingContext context)
        {
            Width = info.GetDouble("Width");
            Height = info.GetDouble("Height");
        }

        [RefreshProperties(RefreshProperties.Repaint)]
        public double Width { get; set; }

        [RefreshProperties(RefreshProperties.Repaint)]
        public double Height { get; set; }

    }
}
