namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// How the colors of a device-independent bitmap are given ([MS-EMF] 2.1.9).
    /// </summary>
    public enum DIBColors
    {
        DIB_RGB_COLORS = 0,
        DIB_PAL_COLORS = 1,
        DIB_PAL_INDICES = 2
    }
}
