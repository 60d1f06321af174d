/*
 * Paragraph alignment mapped by attribute: Left ql, Center qc, Right qr, Justified qj.
 */
namespace EVRALIX.Rtf;

[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
public enum RtfTextAlign
{
    [RtfControlWord("ql")]
    Left,

    [RtfControlWord("qc")]
    Center,

    [RtfControlWord("qr")]
    Right,

    [RtfControlWord("qj")]
    Justified
}
