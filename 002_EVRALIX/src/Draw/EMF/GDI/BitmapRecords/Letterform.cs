namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// PANOSE letterform ([MS-EMF] 2.1.20).
    /// </summary>
    public enum Letterform : byte
    {
        PAN_ANY = 0,
        PAN_NO_FIT = 1,
        PAN_LETT_NORMAL_CONTACT = 2,
        PAN_LETT_NORMAL_WEIGHTED = 3,
        PAN_LETT_NORMAL_BOXED = 4,
        PAN_LETT_NORMAL_FLATTENED = 5,
        PAN_LETT_NORMAL_ROUNDED = 6,
        PAN_LETT_NORMAL_OFF_CENTER = 7,
        PAN_LETT_NORMAL_SQUARE = 8,
        PAN_LETT_OBLIQUE_CONTACT = 9,
        PAN_LETT_OBLIQUE_WEIGHTED = 10,
        PAN_LETT_OBLIQUE_BOXED = 11,
        PAN_LETT_OBLIQUE_FLATTENED = 12,
        PAN_LETT_OBLIQUE_ROUNDED = 13,
        PAN_LETT_OBLIQUE_OFF_CENTER = 14,
        PAN_LETT_OBLIQUE_SQUARE = 15
    }
}
