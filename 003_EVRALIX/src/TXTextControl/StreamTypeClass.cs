/*
 * Maps between file extensions and TX Text Control stream types. One method turns an extension
 * into a StreamType, one gives a readable name for a StreamType, and one tests a StreamType
 * against a fixed bit mask. The three methods are independent and share no state.
 */
using System;
using EVRALIX.Project.Text;
namespace EVRALIX.TXTextControl
{
    public static class StreamTypeClass
    {
        /// <summary>
        /// Matching is exact and case-sensitive and needs the leading dot, so ".TXT" or "txt" fall
        /// through to All; both ".htm" and ".html" give HTMLFormat.
        /// </summary>
        public static StreamType ExtToStreamType(String ext)
        {
            switch(ext)
            {
                case ".txt": return StreamType.PlainAnsiText;
                case ".tx": return StreamType.InternalUnicodeFormat;

                case ".htm":
                case ".html": return StreamType.HTMLFormat;

                case ".rtf": return StreamType.RichTextFormat;
                case ".doc": return StreamType.MSWord;
                case ".docx": return StreamType.WordprocessingML;
                case ".pdf": return StreamType.AdobePDF;
                default: return StreamType.All;
            }
        }
        public static string ToDisplayDiscription(this StreamType streamType)
        {
            switch (streamType)
            {
                case StreamType.AdobePDF: return "Adobe PDF";
                case StreamType.AdobePDFA: return "Adobe PDF/A";
                case StreamType.All: return "All";
                case StreamType.CascadingStylesheet: return "Cascading Style Sheet";
                case StreamType.HTMLFormat: return "HTML format";
                case StreamType.InternalFormat: return "TX TextControl format";
                case StreamType.InternalUnicodeFormat: return "TX TextControl unicode format";
                case StreamType.MSWord: return "Microsoft Word 97-2003 format";
                case StreamType.PlainAnsiText: return "Plain ANSI Text format";
                case StreamType.PlainText: return "Plain Unicode Text format";
                case StreamType.RichTextFormat: return "Rich Text Format";
                case StreamType.WordprocessingML: return "Microsoft Word Format";
                case StreamType.XMLFormat: return "XML Format";
                // Any stream type without a case gets this fallback text.
                default: return "<Unknown";
            }
        }
        public static bool IsAlternateType(this StreamType streamType)
        {
            // True when the enum's integer value shares at least one bit with the mask 2611; All
            // is excluded first, whatever its bits.
            return streamType != StreamType.All && (((int)streamType & 2611) > 0);
        }
    }
}
