/*
 * Output formats stored as a byte, each tagged with a display Description and a StringValue key;
 * PDF is 0 and the default.
 */
using EVRALIX.Enums;

namespace EVRALIX.Reports;

public enum ReportFormat : byte
{
    [Description("PDF")]
    [StringValue("PDF")]
    PDF = 0,

    [Description("MS Word")]
    [StringValue("MSWord")]
    MSWord = 1,

    [Description("Rich Text Format")]
    [StringValue("RTF")]
    RTF = 2,

    [Description("Html")]
    [StringValue("Html")]
    Html = 3
}
