namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// PANOSE x-height ([MS-EMF] 2.1.35).
    /// </summary>
    public enum XHeight : byte
    {
        PAN_ANY = 0,
        PAN_NO_FIT = 1,
        PAN_XHEIGHT_CONSTANT_SMALL = 2,
        PAN_XHEIGHT_CONSTANT_STD = 3,
        PAN_XHEIGHT_CONSTANT_LARGE = 4,
        PAN_XHEIGHT_DUCKING_SMALL = 5,
        PAN_XHEIGHT_DUCKING_STD = 6,
        PAN_XHEIGHT_DUCKING_LARGE = 7
    }
}
