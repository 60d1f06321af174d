/*
 * Frame lines as bits: Box is 15, all four lines combined (1|2|4|8).
 */
namespace EVRALIX.TXTextControl;

public enum Frame
{
    None = 9371648,
    LeftLine = 1,
    RightLine = 2,
    TopLine = 4,
    BottomLine = 8,
    Box = 15,
    MergedBox = 143
}
