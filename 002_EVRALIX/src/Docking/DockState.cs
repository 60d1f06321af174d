namespace EVRALIX.Docking
{
    /// <summary>
    /// Where a docked panel sits: floating, as a document, docked to a side, or hidden on a side
    /// (auto-hide). The AutoHide* names are the same states as the Dock*AutoHide ones.
    /// </summary>
    public enum DockState
    {
        Unknown = 0,
        Float = 1,
        DockTopAutoHide = 2,
        DockLeftAutoHide = 3,
        DockBottomAutoHide = 4,
        DockRightAutoHide = 5,
        Document = 6,
        DockTop = 7,
        DockLeft = 8,
        DockBottom = 9,
        DockRight = 10,
        Hidden = 11,
        AutoHideTop = DockTopAutoHide,
        AutoHideLeft = DockLeftAutoHide,
        AutoHideBottom = DockBottomAutoHide,
        AutoHideRight = DockRightAutoHide
    }
}
