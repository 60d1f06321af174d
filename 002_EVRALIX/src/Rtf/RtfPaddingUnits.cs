/*
 * Padding units converted by value: Null is 0, Twips is 3.
 */
namespace EVRALIX.Rtf;

[RtfEnumAsControlWord(RtfEnumConversion.UseValue)]
public enum RtfPaddingUnits
{
    Null,
    Twips = 3
}
