/*
 * List kinds as powers of two from 1 to 8; 0 matches no member.
 */
namespace EVRALIX.TXTextControl;

public enum ListType
{
    None = 1,
    Bulleted = 2,
    Numbered = 4,
    Structured = 8
}
