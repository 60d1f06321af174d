using System;

namespace EVRALIX.Draw.EMF
{
    /// <summary>
    /// Text output options of an EMR_EXTTEXTOUT record ([MS-EMF] 2.1.11).
    /// </summary>
    [Flags]
    public enum ExtTextOutOptions
    {
        ETO_NONE = 0x0000,
        ETO_OPAQUE = 0x0002,
        ETO_CLIPPED = 0x0004,
        ETO_GLYPH_INDEX = 0x0010,
        ETO_RTLREADING = 0x0080,
        ETO_NO_RECT = 0x0100,
        ETO_SMALL_CHARS = 0x0200,
        ETO_NUMERICSLOCAL = 0x0400,
        ETO_NUMERICSLATIN = 0x0800,
        ETO_IGNORELANGUAGE = 0x1000,
        ETO_PDY = 0x2000,
        ETO_REVERSE_INDEX_MAP = 0x10000
    }
}
