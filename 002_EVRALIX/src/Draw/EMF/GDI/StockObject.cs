namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Stock object handles ([MS-EMF] 2.1.31); the high bit marks a stock object. Undocumented1 fills the gap at 9, NULL_RGN follows the documented list.
    /// </summary>
    public enum StockObject : uint
    {
        WHITE_BRUSH = 0x80000000,
        LTGRAY_BRUSH = 0x80000001,
        GRAY_BRUSH = 0x80000002,
        DKGRAY_BRUSH = 0x80000003,
        BLACK_BRUSH = 0x80000004,
        NULL_BRUSH = 0x80000005,
        WHITE_PEN = 0x80000006,
        BLACK_PEN = 0x80000007,
        NULL_PEN = 0x80000008,
        Undocumented1 = 0x80000009,
        OEM_FIXED_FONT = 0x8000000A,
        ANSI_FIXED_FONT = 0x8000000B,
        ANSI_VAR_FONT = 0x8000000C,
        SYSTEM_FONT = 0x8000000D,
        DEVICE_DEFAULT_FONT = 0x8000000E,
        DEFAULT_PALETTE = 0x8000000F,
        SYSTEM_FIXED_FONT = 0x80000010,
        DEFAULT_GUI_FONT = 0x80000011,
        DC_BRUSH = 0x80000012,
        DC_PEN = 0x80000013,
        NULL_RGN = 0x80000014
    }
}
