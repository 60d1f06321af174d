/*
 * Writes a link as an RTF HYPERLINK field, with the address in the instruction part and the
 * visible text in the result part.
 */
using System.Text;

namespace EVRALIX.Rtf;

/// <summary>
/// A link to Address shown as Text, written as a HYPERLINK field.
/// </summary>
public class RtfHyperlink : RtfDocumentContent
{
    public RtfHyperlink(string address, RtfFormattedText text)
    {
        Address = address ?? string.Empty;
        Text = text;
    }

    public string Address { get; set; }

    public RtfFormattedText Text { get; set; }

    internal override void WriteTo(StringBuilder rtf)
    {
        rtf.Append(@"{\field{\*\fldinst{HYPERLINK """);
        // Quotes become %22 so they cannot close the quoted address early.
        RtfWriter.AppendText(rtf, Address.Replace("\"", "%22"));
        rtf.Append(@"""}}{\fldrslt");
        // When Text is null, the address itself is shown.
        if (Text != null)
            Text.WriteTo(rtf);
        else
            RtfWriter.AppendText(rtf.Append(' '), Address);
        rtf.Append("}}");
    }
}
