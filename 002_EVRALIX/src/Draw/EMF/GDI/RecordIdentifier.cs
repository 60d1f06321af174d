namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Public comment identifiers ([MS-EMF] 2.1.11, EMR_COMMENT_PUBLIC); Unspecified when none was read.
    /// </summary>
    public enum RecordIdentifier : uint
    {
        Unspecified = 0x00000000,
        BeginGroup = 0x00000002,
        EndGroup = 0x00000003,
        UnicodeString = 0x00000040,
        UnicodeEnd = 0x00000080,
        MultiFormats = 0x40000004,
        WindowsMetaFile = 0x80000001
    }
}
