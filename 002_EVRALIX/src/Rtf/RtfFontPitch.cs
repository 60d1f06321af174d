/*
 * Tagged UseValue with the prefix fprq; the values are 0, 1, 2 in declaration order.
 */
namespace EVRALIX.Rtf;

[RtfEnumAsControlWord(RtfEnumConversion.UseValue, Prefix = "fprq")]
public enum RtfFontPitch
{
    Default,
    Fixed,
    Variable
}
