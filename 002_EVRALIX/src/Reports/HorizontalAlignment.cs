/*
 * Alignment values run 1 to 4, so default 0 matches no member.
 */
namespace EVRALIX.Reports;

public enum HorizontalAlignment
{
    Left = 1,
    Right = 2,
    Center = 3,
    Justify = 4
}
