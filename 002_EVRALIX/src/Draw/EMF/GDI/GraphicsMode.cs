namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Graphics modes ([MS-EMF] 2.1.16).
    /// </summary>
    public enum GraphicsMode
    {
        Compatible = 1,
        Advanced = 2
    }
}
