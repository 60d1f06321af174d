namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Image color management modes ([MS-EMF] 2.1.18).
    /// </summary>
    public enum ICMMode
    {
        Off = 1,
        On = 2,
        Query = 3,
        DoneOutsideDC = 4
    }
}
