using EVRALIX.Enums;

namespace EVRALIX.Workbench.Session.Report;

/// <summary>
/// Options of a test result that are to be included in a session
/// report.
/// </summary>
// A repeat of SessionReportTestResults in SessionReportTestResults.cs, which holds these members
// too (with DisplayAll stored as "DisplayAll") and is the one built.
#if SESSION_REPORT_TEST_RESULTS_REPEAT
public enum SessionReportTestResults
{
    /// <summary>
    /// Value indicating that no test results will be included in
    /// the session report.
    /// </summary>
    [StringValue("DisplayNone"), DisplayValue("Display None")]
    DisplayNone,

    /// <summary>
    /// Value indicating that only test results that are useful to the
    /// Technician will be included. This means only tests that will
    /// display their results on the Technician's screen will have
    /// results for the report.
    /// </summary>
    [StringValue("DisplayUseful"), DisplayValue("Display Useful Test Results")]
    DisplayUseful,

    /// <summary>
    /// Value indicating that all tests results are to be included
    /// in the session report.
    /// </summary>
    [StringValue("DisplayAll"), DisplayValue("Display All Test Results")]
    DisplayAll
}
#endif
/// <summary>
/// Enumeration defining the different possible results that will be displayed by the 
/// report when a resolution is attempted.
/// </summary>
public enum DisplayRepairType : byte
{
    /// <summary>
    /// Value indicating that no results from attempted repairs should
    /// be displayed on the report.
    /// </summary>
    [StringValue("None")]
    None,

    /// <summary>
    /// Value indicating that diagnosed and attempted repair results are to
    /// be displayed on the report.
    /// </summary>
    [StringValue("Diagnosis")]
    Diagnosis,

    /// <summary>
    /// Value indicating that troubleshooting results from generated tickets that were recorded during
    /// troubleshooting are to be displayed on the report.
    /// </summary>
    [StringValue("Ticket")]
    Ticket,
}

/// <summary>
/// Enumeration defining the different possible results that will be 
/// displayed by the report when the user attempts to enter information 
/// manually into the software by typing in what they are viewing from 
/// the UUT. This type of enumeration refers to the status of what is 
/// being reported in the report regardless of the type of information 
/// that is being reported.
/// </summary>
public enum DisplayResolutionType : byte
{
    /// <summary>
    /// Value indicating that no attempted resolution results are to be
    /// displayed on the report. No attempted resolutions will be included.
    /// </summary>
    [StringValue("None")]
    None,

    /// <summary>
    /// Value indicating that diagnosed and attempted repair results are to
    /// be displayed on the report.
    /// </summary>
    [StringValue("Diagnosis")]
    Diagnosis,

    /// <summary>
    /// Value indicating that troubleshooting results from generated tickets that were recorded during
    /// troubleshooting are to be displayed on the report.
    /// </summary>
    [StringValue("Ticket")]
    Ticket,
}
