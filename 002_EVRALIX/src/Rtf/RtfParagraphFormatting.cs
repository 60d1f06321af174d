using System;
using System.Text;

namespace EVRALIX.Rtf;

/// <summary>
/// Paragraph formatting: first-line indentation in points (written as \fi in twips) and the
/// alignment (\ql, \qc, \qr, \qj from RtfTextAlign's attributes).
/// </summary>
public class RtfParagraphFormatting
{
    /// <summary>
    /// No indentation, left aligned.
    /// </summary>
    public static readonly RtfParagraphFormatting Normal = new RtfParagraphFormatting(0f, RtfTextAlign.Left);

    public RtfParagraphFormatting(float theFirstLineIndentation, RtfTextAlign theAlignment)
    {
        FirstLineIndentation = theFirstLineIndentation;
        Alignment = theAlignment;
    }

    public float FirstLineIndentation { get; }

    public RtfTextAlign Alignment { get; }

    /// <summary>
    /// Starts a paragraph with this formatting: \pard, the indentation when not 0, the alignment.
    /// </summary>
    internal void WriteTo(StringBuilder rtf)
    {
        rtf.Append(@"\pard");
        int twips = (int)Math.Round(FirstLineIndentation * 20, MidpointRounding.AwayFromZero);
        if (twips != 0)
            rtf.Append(@"\fi").Append(twips);
        rtf.Append('\\').Append(RtfWriter.GetControlWord(Alignment));
    }
}
