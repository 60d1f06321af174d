namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// How a clipping region is combined ([MS-EMF] 2.1.29).
    /// </summary>
    public enum RegionMode
    {
        AND = 1,
        OR = 2,
        XOR = 3,
        DIFF = 4,
        COPY = 5
    }
}
