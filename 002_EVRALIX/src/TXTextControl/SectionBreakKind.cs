/*
 * Where a new section starts, with fixed values 0x100 and 0x200.
 */
namespace EVRALIX.TXTextControl;

public enum SectionBreakKind
{
    BeginAtNewLine = 0x100,
    BeginAtNewPage = 0x200
}
