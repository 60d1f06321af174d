/*
 * Table row alignment mapped by attribute; Left, the default 0, maps to trql.
 */
namespace EVRALIX.Rtf;

[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
public enum RtfTableAlign
{
    [RtfControlWord("trql")]
    Left,

    [RtfControlWord("trqc")]
    Center,

    [RtfControlWord("trqr")]
    Right
}
