using System;

namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// Pen styles, end caps, joins and types ([MS-WMF] 2.1.1.23), combined as flags.
    /// </summary>
    [Flags]
    public enum PenStyle
    {
        PS_COSMETIC = 0x00000000,
        PS_ENDCAP_ROUND = 0x00000000,
        PS_JOIN_ROUND = 0x00000000,
        PS_SOLID = 0x00000000,
        PS_DASH = 0x00000001,
        PS_DOT = 0x00000002,
        PS_DASHDOT = 0x00000003,
        PS_DASHDOTDOT = 0x00000004,
        PS_NULL = 0x00000005,
        PS_INSIDEFRAME = 0x00000006,
        PS_USERSTYLE = 0x00000007,
        PS_ALTERNATE = 0x00000008,
        PS_ENDCAP_SQUARE = 0x00000100,
        PS_ENDCAP_FLAT = 0x00000200,
        PS_JOIN_BEVEL = 0x00001000,
        PS_JOIN_MITER = 0x00002000,
        PS_GEOMETRIC = 0x00010000
    }
}
