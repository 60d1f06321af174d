namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Drawing direction of arcs ([MS-EMF] 2.1.2).
    /// </summary>
    public enum ArcDirection
    {
        CounterClockwise = 1,
        Clockwise = 2
    }
}
