/*
 * Underline styles with fixed bit patterns, shown in binary beside each; keep the values exact,
 * since they are not sequential.
 */
using System;

namespace EVRALIX.TXTextControl;

public enum FontUnderlineStyle
{
    None = 0x5200,             // 0101 0010 0000 0000
    Single = 0x4210,           // 0100 0010 0001 0000
    Doubled = 0x1240,          // 0001 0010 0100 0000
    SingleWordsOnly = 0x4090,  // 0100 0000 1001 0000
    DoubledWordsOnly = 0x10C0, // 0001 0000 1100 0000
}
