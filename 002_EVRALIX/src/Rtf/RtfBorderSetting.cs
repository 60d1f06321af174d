/*
 * Border sides as bit flags; All is 0xF, the four side bits combined.
 */
using System;

namespace EVRALIX.Rtf;

[Flags()]
public enum RtfBorderSetting
{
    None = 0,
    Top = 0x1,
    Left = 0x2,
    Bottom = 0x4,
    Right = 0x8,
    All = Top | Left | Bottom | Right
}
