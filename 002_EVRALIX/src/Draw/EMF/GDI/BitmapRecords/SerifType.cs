namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// PANOSE serif style ([MS-EMF] 2.1.30).
    /// </summary>
    public enum SerifType : byte
    {
        PAN_ANY = 0,
        PAN_NO_FIT = 1,
        PAN_SERIF_COVE = 2,
        PAN_SERIF_OBTUSE_COVE = 3,
        PAN_SERIF_SQUARE_COVE = 4,
        PAN_SERIF_OBTUSE_SQUARE_COVE = 5,
        PAN_SERIF_SQUARE = 6,
        PAN_SERIF_THIN = 7,
        PAN_SERIF_BONE = 8,
        PAN_SERIF_EXAGGERATED = 9,
        PAN_SERIF_TRIANGLE = 10,
        PAN_SERIF_NORMAL_SANS = 11,
        PAN_SERIF_OBTUSE_SANS = 12,
        PAN_SERIF_PERP_SANS = 13,
        PAN_SERIF_FLARED = 14,
        PAN_SERIF_ROUNDED = 15
    }
}
