namespace EVRALIX.Docking
{
    /// <summary>
    /// Side of the dock area a panel is aligned to.
    /// </summary>
    public enum DockAlignment
    {
        Left,
        Right,
        Top,
        Bottom
    }
}
