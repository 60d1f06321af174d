using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Text
{
    /// <summary>
    /// The stream type enumeration defines the type of document that is being worked with.
    /// </summary>
    [Flags]
    public enum StreamType : int
    {
        /// <summary>
        /// Each format is a single bit, so formats can be combined with | to build filters.
        /// </summary>
        PlainAnsiText = 0x00000001,
        InternalFormat = 0x00000002,
        HTMLFormat = 0x00000004,
        RichTextFormat = 0x00000008,
        PlainText = 0x00000010,
        InternalUnicodeFormat = 0x00000020,
        MSWord = 0x00000040,
        XMLFormat = 0x00000080,
        CascadingStylesheet = 0x00000100,
        AdobePDF = 0x00000200,
        WordprocessingML = 0x00000400,
        AdobePDFA = 0x00000800,

        /// <summary>
        /// The union of all twelve bits (0xFFF). A newly added format must be placed inside this
        /// mask.
        /// </summary>
        All = 0x00000FFF,
    }

}
