using System;

namespace EVRALIX.Rtf;

/// <summary>
/// Character formatting of a text run: None keeps what is in force, Plain resets it (\plain),
/// Hypertext underlines in the link colour (\ul\cf1, blue in the document's colour table).
/// </summary>
[Flags]
public enum RtfCharacterFormatting
{
    None = 0,
    Plain = 0x1,
    Hypertext = 0x2
}
