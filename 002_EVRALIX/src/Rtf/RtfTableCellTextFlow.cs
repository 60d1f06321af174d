/*
 * Cell text directions, each mapped by its RtfControlWord attribute, e.g. TopToBottomRightToLeft
 * to cltxtbrl; LeftToRightTopToBottom is 0 and the default.
 */
namespace EVRALIX.Rtf;

[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
public enum RtfTableCellTextFlow
{
    [RtfControlWord("cltxlrtb")]
    LeftToRightTopToBottom,

    [RtfControlWord("cltxtbrl")]
    TopToBottomRightToLeft,

    [RtfControlWord("cltxbtlr")]
    BottomToTopLeftToRight,

    [RtfControlWord("cltxlrtbv")]
    LeftToRightTopToBottomVertical,

    [RtfControlWord("cltxtbrlv")]
    TopToBottomRightToLeftVertical
}
