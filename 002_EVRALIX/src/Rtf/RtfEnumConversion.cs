/*
 * Internal choice of how an enum member maps to an RTF control word: by name, value or attribute.
 */
namespace EVRALIX.Rtf;

enum RtfEnumConversion
{
    UseName,
    UseValue,
    UseAttribute
}
