namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Mapping modes ([MS-EMF] 2.1.21).
    /// </summary>
    public enum MapMode
    {
        /// <summary>
        /// Values are the numbers stored in records; the first member is 1, not 0.
        /// </summary>
        Text = 1,
        LoMetric = 2,
        HiMetric = 3,
        LoEnglish = 4,
        HiEnglish = 5,
        TWIPS = 6,
        Isotropic = 7,
        Anisotropic = 8
    }
}
