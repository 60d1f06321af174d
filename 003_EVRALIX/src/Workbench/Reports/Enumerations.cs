using EVRALIX.Enums;

namespace EVRALIX.Workbench.Reports;

#region Enumerations

/// <summary>
/// Enumeration indicating the type of format the generated report should be saved as
/// </summary>
public enum ReportFormat : byte
{
    /// <summary>
    /// The enum is backed by a byte, and PDF is 0, so an unset ReportFormat is PDF.
    /// </summary>
    [StringValue("PDF"), Description("PDF")]
    PDF,

    [StringValue("MSWord"), Description("MS Word")]
    MSWord,

    [StringValue("RTF"), Description("Rich Text Format")]
    RTF,

    [StringValue("Html"), Description("Html")]
    Html
}

/// <summary>
/// Enumeration indicating the type of document saved by the report, such as session,
/// troubleshooting ticket or diagnosis resolution.
/// </summary>
public enum ReportType
{
    /// <summary>
    /// Unknown is 0, so an unset ReportType reads as Unknown.
    /// </summary>
    [StringValue("Unknown"), Description("Unknown")]
    Unknown,

    [StringValue("SessionReport"), Description("Session Report")]
    SessionReport,

    /// <summary>
    /// The string value "Ticket" differs from the member name, so parsing by name and parsing by
    /// string value need different inputs.
    /// </summary>
    [StringValue("Ticket"), Description("Troubleshooting Ticket")]
    TroubleshootingTicket,

    [StringValue("Resolution"), Description("Ticket Resolution Report")]
    TicketResolutionReport
}

#endregion
