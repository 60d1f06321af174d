using System.Collections.Generic;

namespace EVRALIX.Rtf;

/// <summary>
/// An RTF document to be written by RtfWriter: character set and code page, font table and the
/// paragraphs (or other pieces) in order.
/// </summary>
public class RtfDocument
{
    public RtfDocument(RtfCodePage codePage)
    {
        CodePage = codePage;
    }

    public RtfDocumentCharacterSet CharacterSet { get; set; } = RtfDocumentCharacterSet.ANSI;

    public RtfCodePage CodePage { get; set; }

    public List<RtfFont> FontTable { get; } = new List<RtfFont>();

    public List<RtfDocumentContent> Contents { get; } = new List<RtfDocumentContent>();
}
