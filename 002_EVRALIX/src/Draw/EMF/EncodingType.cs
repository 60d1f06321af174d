namespace EVRALIX.Draw.EMF
{
    /// <summary>
    /// How the characters of an EMR_EXTTEXTOUT record are stored: one byte (A) or UTF-16 (W).
    /// </summary>
    public enum EncodingType
    {
        ASCII = 0,
        UTF16 = 1
    }
}
