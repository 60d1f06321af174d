using System.Linq;

namespace EVRALIX.Reports
{
    /// <summary>
    /// Extension class, contains methods to convert between different types of Horizontal alignment.
    /// </summary>
    public static class HorizontalAlignmentExtensions
    {
        /// <summary>
        /// Converts to <see cref="EVRALIX.TXTextControl.HorizontalAlignment"/> from <see cref="EVRALIX.Reports.HorizontalAlignment"/>.
        /// </summary>
        public static EVRALIX.TXTextControl.HorizontalAlignment ToTXTextAlignment(this HorizontalAlignment alignment)
        {
            // Named members are mapped by name, so the two enums may order their values
            // differently.
            switch (alignment)
            {
                case HorizontalAlignment.Center:
                    return TXTextControl.HorizontalAlignment.Center;
                case HorizontalAlignment.Justify:
                    return TXTextControl.HorizontalAlignment.Justify;
                case HorizontalAlignment.Left:
                    return TXTextControl.HorizontalAlignment.Left;
                case HorizontalAlignment.Right:
                    return TXTextControl.HorizontalAlignment.Right;
                default:
                    // Any value without a case is cast by its number; it only lines up if both
                    // enums give that value the same number.
                    return (EVRALIX.TXTextControl.HorizontalAlignment)alignment;
            }
        }
    }
}
