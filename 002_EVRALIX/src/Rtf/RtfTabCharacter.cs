using System.Text;

namespace EVRALIX.Rtf;

/// <summary>
/// A tab inside a paragraph (\tab).
/// </summary>
public class RtfTabCharacter : RtfDocumentContent
{
    internal override void WriteTo(StringBuilder rtf)
    {
        rtf.Append(@"\tab ");
    }
}
