/*
 * Character sets tagged for control-word conversion by member name (UseName).
 */
namespace EVRALIX.Rtf;

[RtfEnumAsControlWord(RtfEnumConversion.UseName)]
public enum RtfDocumentCharacterSet
{
    ANSI,
    Mac,
    PC,
    PCa
}
