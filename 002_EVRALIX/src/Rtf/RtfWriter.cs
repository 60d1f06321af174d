using System;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace EVRALIX.Rtf;

/// <summary>
/// Writes an RtfDocument as RTF text. Enum values become control words as their enum's
/// RtfEnumAsControlWord attribute says: the member name (lower case), the prefix and numeric
/// value, or the member's RtfControlWord attribute.
/// </summary>
public class RtfWriter
{
    /// <summary>
    /// The document as RTF: header with character set, code page, font and colour tables (colour 1
    /// is the blue of hypertext), then each piece; a piece that is not a paragraph is written as a
    /// paragraph of its own.
    /// </summary>
    public string ToText(RtfDocument document)
    {
        ArgumentNullException.ThrowIfNull(document);
        var rtf = new StringBuilder();
        rtf.Append(@"{\rtf1\").Append(GetControlWord(document.CharacterSet))
           .Append(@"\ansicpg").Append((int)document.CodePage).Append(@"\deff0");

        rtf.Append(@"{\fonttbl");
        for (int i = 0; i < document.FontTable.Count; i++)
        {
            RtfFont font = document.FontTable[i];
            rtf.Append(@"{\f").Append(i).Append('\\').Append(GetControlWord(font.Family))
               .Append('\\').Append(GetControlWord(font.Pitch))
               .Append(@"\fcharset").Append(font.Charset).Append(' ');
            AppendText(rtf, font.Name);
            rtf.Append(";}");
        }
        rtf.Append('}');
        rtf.Append(@"{\colortbl ;\red0\green0\blue255;}").AppendLine();

        foreach (RtfDocumentContent content in document.Contents)
        {
            if (content is RtfFormattedParagraph)
            {
                content.WriteTo(rtf);
            }
            else
            {
                var paragraph = new RtfFormattedParagraph((content as RtfFormattedText)?.ParagraphFormatting ?? RtfParagraphFormatting.Normal);
                paragraph.Contents.Add(content);
                paragraph.WriteTo(rtf);
            }
        }
        rtf.Append('}');
        return rtf.ToString();
    }

    /// <summary>
    /// The control word (without backslash) for a value of an enum marked RtfEnumAsControlWord;
    /// for an unmarked enum, or a member without RtfControlWord, the member name in lower case.
    /// </summary>
    public static string GetControlWord(Enum value)
    {
        Type type = value.GetType();
        var asControlWord = type.GetCustomAttribute<RtfEnumAsControlWordAttribute>();
        string name = value.ToString();
        RtfEnumConversion conversion = asControlWord?.Conversion ?? RtfEnumConversion.UseName;

        if (conversion == RtfEnumConversion.UseValue)
        {
            return (asControlWord?.Prefix ?? string.Empty) + Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
        if (conversion == RtfEnumConversion.UseAttribute)
        {
            var word = type.GetField(name)?.GetCustomAttribute<RtfControlWordAttribute>();
            if (word != null)
                return (asControlWord?.Prefix ?? string.Empty) + word.Name;
        }
        return (asControlWord?.Prefix ?? string.Empty) + name.ToLowerInvariant();
    }

    /// <summary>
    /// Appends text with RTF's special characters escaped: backslash and braces, tab as \tab, line
    /// break as \line, and characters beyond ASCII as \uN? (N the signed 16-bit code).
    /// </summary>
    internal static StringBuilder AppendText(StringBuilder rtf, string text)
    {
        foreach (char c in text ?? string.Empty)
        {
            switch (c)
            {
                case '\\': rtf.Append(@"\\"); break;
                case '{': rtf.Append(@"\{"); break;
                case '}': rtf.Append(@"\}"); break;
                case '\t': rtf.Append(@"\tab "); break;
                case '\n': rtf.Append(@"\line "); break;
                case '\r': break;
                default:
                    if (c > 127)
                        rtf.Append(@"\u").Append((short)c).Append('?');
                    else
                        rtf.Append(c);
                    break;
            }
        }
        return rtf;
    }
}
