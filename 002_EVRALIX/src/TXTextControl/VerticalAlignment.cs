/*
 * Vertical alignment with implicit values: Top 0, Center 1, Bottom 2.
 */
namespace EVRALIX.TXTextControl;

public enum VerticalAlignment
{
    Top,
    Center,
    Bottom
}
