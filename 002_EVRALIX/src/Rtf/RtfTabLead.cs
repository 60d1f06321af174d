/*
 * Tab leader styles mapped by RtfControlWord attribute, e.g. Dots to tldot; None, the default 0,
 * carries no control word.
 */
namespace EVRALIX.Rtf;

[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
public enum RtfTabLead
{
    None,

    [RtfControlWord("tldot")]
    Dots,

    [RtfControlWord("tlmdot")]
    MiddleDots,

    [RtfControlWord("tlhyph")]
    Hyphens,

    [RtfControlWord("tlul")]
    Underline,

    [RtfControlWord("tlth")]
    ThickLine,

    [RtfControlWord("tleq")]
    EqualSign
}
