/*
 * Same values as the Reports HorizontalAlignment, 1 to 4; 0 matches no member.
 */
namespace EVRALIX.TXTextControl;

public enum HorizontalAlignment
{
    Left = 1,
    Right = 2,
    Center = 3,
    Justify = 4
}
