namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// How the colors of a pen pattern are given ([MS-WMF] 2.1.1.9).
    /// </summary>
    public enum ColorUsage
    {
        DIB_RGB_COLORS = 0,
        DIB_PAL_COLORS = 1,
        DIB_PAL_INDICES = 2
    }
}
