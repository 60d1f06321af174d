using EVRALIX.Enums;

namespace EVRALIX.Reports
{
    /// <summary>
    /// Defines the report formats available to export a document to.
    /// </summary>
    public enum ReportFormat
    {
        /// <summary>
        /// Predefined format PDF (Adobe Acrobat Portable Document Format)
        /// </summary>
        [DescriptionAttribute("PDF - Portable Document Format")]
        [StringValueAttribute("PDF")]
        PDF = 0,
        /// <summary>
        /// Predefined format DOCX (Microsoft Word 2007+ equivalent)
        /// </summary>
        [DescriptionAttribute("DOCX - Microsoft Word™ 2007 and Newer")]
        [StringValueAttribute("DOCX")]
        DOCX = 1,
        /// <summary>
        /// Predefined format Text
        /// </summary>
        [DescriptionAttribute("TXT - Plain text")]
        [StringValueAttribute("TXT")]
        PlainText = 2,
        /// <summary>
        /// Predefined format RTF (Rich Text Format)
        /// </summary>
        [DescriptionAttribute("RTF - Rich Text Format")]
        [StringValueAttribute("RTF")]
        RTF = 3
    }
}
