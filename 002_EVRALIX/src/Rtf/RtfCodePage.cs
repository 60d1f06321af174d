namespace EVRALIX.Rtf;

/// <summary>
/// Windows code page of an RTF document, written as \ansicpgN with the numeric value; Ansi is the
/// Western European code page 1252.
/// </summary>
public enum RtfCodePage
{
    Ansi = 1252,
    Windows1251 = 1251
}
