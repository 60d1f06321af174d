namespace EVRALIX.Controls;

/// <summary>
/// Size of the node icons of an AvaloniaTreeGridView, in pixels; the default is 16.
/// </summary>
public enum ImageSize
{
    Size16 = 0,
    Size24 = 1,
    Size32 = 2
}
