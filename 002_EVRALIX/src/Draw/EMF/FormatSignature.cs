namespace EVRALIX.Draw.EMF
{
    /// <summary>
    /// Signature of an EMF header ([MS-EMF] 2.1.14).
    /// </summary>
    public enum FormatSignature : uint
    {
        ENHMETA_SIGNATURE = 0x464D4520,
        EPS_SIGNATURE = 0x46535045
    }
}
