namespace DesignLibrary;

/// <summary>
/// Colours derived from names, so one name always gets the same colour.
/// </summary>
public static class ColorHelper
{
    /// <summary>
    /// A hue in degrees, 0 to 359, from a stable hash of the name's characters (not
    /// string.GetHashCode, which changes between runs).
    /// </summary>
    public static double ComputeHue(string name)
    {
        uint hash = 2166136261;
        foreach (char c in name)
            hash = (hash ^ c) * 16777619;
        return hash % 360;
    }
}
