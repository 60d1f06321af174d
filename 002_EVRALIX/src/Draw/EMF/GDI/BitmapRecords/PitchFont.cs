namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// Font pitch ([MS-WMF] 2.1.1.24).
    /// </summary>
    public enum PitchFont : byte
    {
        DEFAULT_PITCH = 0,
        FIXED_PITCH = 1,
        VARIABLE_PITCH = 2
    }
}
