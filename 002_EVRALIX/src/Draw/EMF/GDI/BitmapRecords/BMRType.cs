namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// Kind of bitmap record carried in an EMF+ comment, numbered as the matching EMF record types.
    /// </summary>
    public enum BMRType
    {
        BitBlt = 76,
        StretchBlt = 77,
        MaskBlt = 78,
        PlgBlt = 79,
        SetDiBitsToDevice = 80,
        StretchDiBits = 81,
        AlphaBlend = 114
    }
}
