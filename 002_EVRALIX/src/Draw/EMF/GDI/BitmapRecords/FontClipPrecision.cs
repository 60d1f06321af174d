using System;

namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// Clipping precision ([MS-WMF] 2.1.2.1).
    /// </summary>
    [Flags]
    public enum FontClipPrecision : byte
    {
        CLIP_DEFAULT_PRECIS = 0x00,
        CLIP_CHARACTER_PRECIS = 0x01,
        CLIP_STROKE_PRECIS = 0x02,
        CLIP_LH_ANGLES = 0x10,
        CLIP_TT_ALWAYS = 0x20,
        CLIP_DFA_DISABLE = 0x40,
        CLIP_EMBEDDED = 0x80
    }
}
