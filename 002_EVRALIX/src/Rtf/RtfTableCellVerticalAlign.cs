/*
 * Cell vertical alignment mapped by attribute; Top, the default 0, maps to clvertalt.
 */
namespace EVRALIX.Rtf;

[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
public enum RtfTableCellVerticalAlign
{
    [RtfControlWord("clvertalt")]
    Top,

    [RtfControlWord("clvertalc")]
    Center,

    [RtfControlWord("clvertalb")]
    Bottom
}
