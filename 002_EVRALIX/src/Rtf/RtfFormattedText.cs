using System;
using System.Text;

namespace EVRALIX.Rtf;

/// <summary>
/// A run of text with its character formatting, font (index in the font table) and size in points
/// (0 keeps the size in force). Written as a group, so its formatting ends with it. Placed straight
/// in a document, it forms a paragraph of its own with ParagraphFormatting (Normal when not given).
/// </summary>
public class RtfFormattedText : RtfDocumentContent
{
    public RtfFormattedText(string text) : this(text, RtfCharacterFormatting.None)
    {
    }

    public RtfFormattedText(string text, RtfCharacterFormatting formatting, int fontIndex = 0, float fontSize = 0f)
    {
        Text = text ?? string.Empty;
        Formatting = formatting;
        FontIndex = fontIndex;
        FontSize = fontSize;
    }

    public RtfFormattedText(string text, RtfCharacterFormatting formatting, RtfParagraphFormatting paragraphFormatting)
        : this(text, formatting)
    {
        ParagraphFormatting = paragraphFormatting;
    }

    public string Text { get; set; }
    public RtfCharacterFormatting Formatting { get; set; }
    public int FontIndex { get; set; }
    public float FontSize { get; set; }
    public RtfParagraphFormatting ParagraphFormatting { get; set; }

    internal override void WriteTo(StringBuilder rtf)
    {
        rtf.Append('{');
        if (Formatting.HasFlag(RtfCharacterFormatting.Plain))
            rtf.Append(@"\plain");
        rtf.Append(@"\f").Append(FontIndex);
        if (FontSize > 0)
            rtf.Append(@"\fs").Append((int)Math.Round(FontSize * 2, MidpointRounding.AwayFromZero));
        if (Formatting.HasFlag(RtfCharacterFormatting.Hypertext))
            rtf.Append(@"\ul\cf1");
        rtf.Append(' ');
        RtfWriter.AppendText(rtf, Text);
        rtf.Append('}');
    }
}
