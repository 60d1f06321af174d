/*
 * Helpers for the text control's StreamType: they choose a type from a file extension, name a type
 * for display, and test whether a type belongs to a fixed set of formats.
 */
using System.Linq;
using EVRALIX.TXTextControl;

namespace EVRALIX.Project.Text
{
    public static class StreamTypeExtensions
    {
        /// <summary>
        /// Matching is exact and case-sensitive and expects the leading dot, so ".TXT" or "txt"
        /// fall through to All; ".htm" and ".html" both give HTMLFormat.
        /// </summary>
        public static StreamType ExtToStreamType(string ext)
        {
            switch (ext)
            {
                case ".txt":
                    return StreamType.PlainAnsiText;
                // ".tx" maps to the Unicode internal format, not to InternalFormat.
                case ".tx":
                    return StreamType.InternalUnicodeFormat;
                case ".htm":
                case ".html":
                    return StreamType.HTMLFormat;
                case ".rtf":
                    return StreamType.RichTextFormat;
                case ".doc":
                    return StreamType.MSWord;
                case ".docx":
                    return StreamType.WordprocessingML;
                case ".pdf":
                    return StreamType.AdobePDF;
                default:
                    return StreamType.All;
            }
        }

        /// <summary>
        /// Each listed member has its own label; any other value gets the fallback label.
        /// </summary>
        public static string ToDisplayDiscription(this StreamType streamType)
        {
            switch (streamType)
            {
                case StreamType.AdobePDF:
                    return "Adobe PDF";
                case StreamType.AdobePDFA:
                    return "Adobe PDF/A";
                case StreamType.All:
                    return "All";
                case StreamType.CascadingStylesheet:
                    return "Cascading Style Sheet";
                case StreamType.HTMLFormat:
                    return "HTML format";
                case StreamType.InternalFormat:
                    return "TX TextControl format";
                case StreamType.InternalUnicodeFormat:
                    return "TX TextControl unicode format";
                case StreamType.MSWord:
                    return "Microsoft Word 97-2003 format";
                case StreamType.PlainAnsiText:
                    return "Plain ANSI Text format";
                case StreamType.PlainText:
                    return "Plain Unicode Text format";
                case StreamType.RichTextFormat:
                    return "Rich Text Format";
                case StreamType.WordprocessingML:
                    return "Microsoft Word Format";
                case StreamType.XMLFormat:
                    return "XML Format";
                default:
                    return "<Unknown";
            }
        }

        public static bool IsAlternateType(this StreamType streamType)
        {
            // All is rejected first. Otherwise a value qualifies if it shares at least one bit
            // with AdobePDF, InternalFormat, MSWord, PlainText, PlainAnsiText or WordprocessingML,
            // so a combined value passes as long as one of its bits is in that set.
            return (streamType != StreamType.All) && ((streamType & (StreamType.AdobePDF | StreamType.InternalFormat | StreamType.MSWord | StreamType.PlainText | StreamType.PlainAnsiText | StreamType.WordprocessingML)) != 0);
        }
    }

}
