namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// Font families ([MS-WMF] 2.1.1.8).
    /// </summary>
    public enum FamilyFont : byte
    {
        FF_DONTCARE = 0,
        FF_ROMAN = 1,
        FF_SWISS = 2,
        FF_MODERN = 3,
        FF_SCRIPT = 4,
        FF_DECORATIVE = 5
    }
}
