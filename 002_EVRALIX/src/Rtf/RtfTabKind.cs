/*
 * Tab kinds mapped by attribute; Normal has no RtfControlWord, unlike the other three.
 */
namespace EVRALIX.Rtf;

[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
public enum RtfTabKind
{
    Normal,

    [RtfControlWord("tqr")]
    FlushRight,

    [RtfControlWord("tqc")]
    Centered,

    [RtfControlWord("tqdec")]
    Decimal
}
