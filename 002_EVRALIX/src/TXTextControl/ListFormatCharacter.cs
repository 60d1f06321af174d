/*
 * Character after list numbers: Tab 0x09 and Space 0x20 are their character codes.
 */
namespace EVRALIX.TXTextControl;

public enum ListFormatCharacter
{
    None = 1,
    Tab = 0x09,
    Space = 0x20
}
