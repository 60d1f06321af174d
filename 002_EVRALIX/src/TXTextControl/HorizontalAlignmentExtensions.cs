/*
 * Maps a HorizontalAlignment back to the same enum type. Each of the four named values returns
 * itself, and any other value passes through unchanged, so the result always equals the input.
 */
namespace EVRALIX.TXTextControl;

public static class HorizontalAlignmentExtensions
{
    public static HorizontalAlignment ToTXTextAlignment(this HorizontalAlignment alignment)
    {
        return alignment switch
        {
            HorizontalAlignment.Center => HorizontalAlignment.Center,
            HorizontalAlignment.Justify => HorizontalAlignment.Justify,
            HorizontalAlignment.Left => HorizontalAlignment.Left,
            HorizontalAlignment.Right => HorizontalAlignment.Right,
            _ => alignment,
        };
    }

}
