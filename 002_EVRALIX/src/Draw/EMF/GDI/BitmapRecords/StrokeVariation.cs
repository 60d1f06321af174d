namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// PANOSE stroke variation ([MS-EMF] 2.1.33).
    /// </summary>
    public enum StrokeVariation : byte
    {
        PAN_ANY = 0,
        PAN_NO_FIT = 1,
        PAN_STROKE_GRADUAL_DIAG = 2,
        PAN_STROKE_GRADUAL_TRAN = 3,
        PAN_STROKE_GRADUAL_VERT = 4,
        PAN_STROKE_GRADUAL_HORZ = 5,
        PAN_STROKE_RAPID_VERT = 6,
        PAN_STROKE_RAPID_HORZ = 7,
        PAN_STROKE_INSTANT_VERT = 8
    }
}
