namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// PANOSE midline ([MS-EMF] 2.1.23).
    /// </summary>
    public enum Midline : byte
    {
        PAN_ANY = 0,
        PAN_NO_FIT = 1,
        PAN_MIDLINE_STANDARD_TRIMMED = 2,
        PAN_MIDLINE_STANDARD_POINTED = 3,
        PAN_MIDLINE_STANDARD_SERIFED = 4,
        PAN_MIDLINE_HIGH_TRIMMED = 5,
        PAN_MIDLINE_HIGH_POINTED = 6,
        PAN_MIDLINE_HIGH_SERIFED = 7,
        PAN_MIDLINE_CONSTANT_TRIMMED = 8,
        PAN_MIDLINE_CONSTANT_POINTED = 9,
        PAN_MIDLINE_CONSTANT_SERIFED = 10,
        PAN_MIDLINE_LOW_TRIMMED = 11,
        PAN_MIDLINE_LOW_POINTED = 12,
        PAN_MIDLINE_LOW_SERIFED = 13
    }
}
