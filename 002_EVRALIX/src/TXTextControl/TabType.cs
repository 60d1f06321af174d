/*
 * Tab stop kinds numbered 1 to 5; 0 matches no member.
 */
namespace EVRALIX.TXTextControl;

public enum TabType
{
    LeftTab = 1,
    RightTab = 2,
    CenterTab = 3,
    DecimalTab = 4,
    RightBorderTab = 5
}
