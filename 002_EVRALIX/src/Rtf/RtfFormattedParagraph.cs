using System.Collections.Generic;
using System.Text;

namespace EVRALIX.Rtf;

/// <summary>
/// A paragraph: its formatting and the text runs, tabs and links in it, ended by \par.
/// </summary>
public class RtfFormattedParagraph : RtfDocumentContent
{
    public RtfFormattedParagraph() : this(RtfParagraphFormatting.Normal)
    {
    }

    public RtfFormattedParagraph(RtfParagraphFormatting formatting)
    {
        Formatting = formatting ?? RtfParagraphFormatting.Normal;
    }

    public RtfParagraphFormatting Formatting { get; set; }

    public List<RtfDocumentContent> Contents { get; } = new List<RtfDocumentContent>();

    internal override void WriteTo(StringBuilder rtf)
    {
        Formatting.WriteTo(rtf);
        rtf.Append(' ');
        foreach (RtfDocumentContent content in Contents)
            content.WriteTo(rtf);
        rtf.Append(@"\par").AppendLine();
    }
}
