/*
 * Numbering styles; None is 0 and the others run from 3 to 7.
 */
namespace EVRALIX.TXTextControl;

public enum NumberFormat
{
    None              = 0,
    ArabicNumbers     = 3,
    Letters           = 4,
    CapitalLetters    = 5,
    RomanNumbers      = 6,
    SmallRomanNumbers = 7
}
