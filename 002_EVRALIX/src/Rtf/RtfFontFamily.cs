/*
 * Font families, each mapped through its RtfControlWord attribute (UseAttribute), e.g. Swiss to
 * fswiss; Default, the 0 value, maps to fnil.
 */
namespace EVRALIX.Rtf;

[RtfEnumAsControlWord(RtfEnumConversion.UseAttribute)]
public enum RtfFontFamily
{
    [RtfControlWord("fnil")]
    Default,

    [RtfControlWord("froman")]
    Roman,

    [RtfControlWord("fswiss")]
    Swiss,

    [RtfControlWord("fmodern")]
    FixedPitch,

    [RtfControlWord("fscript")]
    Script,

    [RtfControlWord("fdecor")]
    Decorative,

    [RtfControlWord("ftech")]
    Technical,

    [RtfControlWord("fbidi")]
    Bidirectional
}
