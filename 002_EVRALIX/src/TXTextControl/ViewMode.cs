/*
 * View modes as single-bit values from 0x100 to 0x800; 0 matches no member.
 */
namespace EVRALIX.TXTextControl;

public enum ViewMode
{
    FloatingText   = 0x400,
    Normal         = 0x200,
    PageView       = 0x100,
    SimpleControl  = 0x800
}
