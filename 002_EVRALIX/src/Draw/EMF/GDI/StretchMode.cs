namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Bitmap stretching modes ([MS-EMF] 2.1.32).
    /// </summary>
    public enum StretchMode
    {
        BlackOnWhite = 1,
        WhiteOnBlack = 2,
        ColorOnColor = 3,
        Halftone = 4
    }
}
