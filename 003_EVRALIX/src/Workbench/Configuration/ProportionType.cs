/*
 * Nine layout regions with implicit values: six left/right slots by height, then left panels,
 * views and right panels.
 */
namespace EVRALIX.Workbench.Configuration
{
    public enum ProportionType
    {
        TopLeft,
        MiddleLeft,
        BottomLeft,
        TopRight,
        MiddleRight,
        BottomRight,
        LeftPanels,
        Views,
        RightPanels
    }
}
