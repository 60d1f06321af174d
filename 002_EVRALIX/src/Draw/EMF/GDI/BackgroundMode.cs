namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Background mix modes ([MS-EMF] 2.1.4).
    /// </summary>
    public enum BackgroundMode
    {
        Transparent = 1,
        Opaque = 2
    }
}
