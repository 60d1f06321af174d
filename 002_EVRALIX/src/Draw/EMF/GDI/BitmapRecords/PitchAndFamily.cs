namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// Contains mask values used to set the PitchAndFamily member of the LOGFONT structure.
    /// </summary>
    public static class PitchAndFamily
    {
        public static FamilyFont GetFamilyFont(byte PitchAndFamily)
        {
            // The family sits in the high nibble, e.g. 0x31 gives 3.
            return (FamilyFont)(byte)((PitchAndFamily & 0xF0) >> 4);
        }
        public static PitchFont GetPitchFont(byte PitchAndFamily)
        {
            // The pitch is the low two bits, e.g. 0x31 gives 1.
            return (PitchFont)(byte)(PitchAndFamily & 0x03);
        }
    }
}
