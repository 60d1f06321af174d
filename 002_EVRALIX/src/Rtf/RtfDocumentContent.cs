using System.Text;

namespace EVRALIX.Rtf;

/// <summary>
/// A piece of an RTF document (paragraph, text run, tab, hyperlink) that writes itself as RTF.
/// </summary>
public abstract class RtfDocumentContent
{
    internal abstract void WriteTo(StringBuilder rtf);
}
