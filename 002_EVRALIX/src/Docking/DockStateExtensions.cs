/*
 * Maps each DockState to the DockAlignment edge it belongs to. Unknown, Float and Document are
 * grouped with the top states, and any state not listed in the switch yields Left.
 */
namespace EVRALIX.Docking
{
    public static class DockStateExtensions
    {
        public static DockAlignment ToAlignment(this DockState val)
        {
            return val switch
            {
                DockState.Unknown or DockState.Float or DockState.DockTopAutoHide or DockState.Document or DockState.DockTop => DockAlignment.Top,
                DockState.DockBottomAutoHide or DockState.DockBottom => DockAlignment.Bottom,
                DockState.DockRightAutoHide or DockState.DockRight => DockAlignment.Right,
                _ => DockAlignment.Left,
            };
        }
    }
}
