namespace EVRALIX.Rtf;

/// <summary>
/// An entry of the document's font table; text refers to it by its position (\fN).
/// </summary>
public class RtfFont
{
    public RtfFont(string name)
    {
        Name = name ?? string.Empty;
    }

    public string Name { get; set; }

    public RtfFontFamily Family { get; set; } = RtfFontFamily.Default;

    public RtfFontPitch Pitch { get; set; } = RtfFontPitch.Default;

    /// <summary>
    /// The font's character set (\fcharsetN), 0 for ANSI.
    /// </summary>
    public int Charset { get; set; }
}
