using System;

namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// Pitch (low bits) and family (high nibble) of a LogFont ([MS-WMF] 2.2.2.14).
    /// </summary>
    [Flags]
    public enum FontPitchAndFamily : byte
    {
        DEFAULT_PITCH = 0x00,
        FIXED_PITCH = 0x01,
        VARIABLE_PITCH = 0x02,
        FF_DONTCARE = 0x00,
        FF_ROMAN = 0x10,
        FF_SWISS = 0x20,
        FF_MODERN = 0x30,
        FF_SCRIPT = 0x40,
        FF_DECORATIVE = 0x50
    }
}
