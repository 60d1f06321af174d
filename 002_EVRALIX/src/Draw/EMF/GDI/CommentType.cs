namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Identifier of an EMR_COMMENT record; Private stands for any identifier that is not listed.
    /// </summary>
    public enum CommentType : uint
    {
        EMFSpool = 0x00000000,
        EMFPlus = 0x2B464D45,
        Public = 0x43494447,
        Private = 0xFFFFFFFF
    }
}
