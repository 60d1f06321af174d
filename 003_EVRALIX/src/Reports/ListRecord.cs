using EVRALIX.Workbench.Reports;

namespace EVRALIX.Reports
{
    /// <summary>
    /// One captioned value of a report list; a ReportRecord under the name the report lists use.
    /// </summary>
    public class ListRecord : ReportRecord
    {
        public ListRecord(string caption, object value, bool displayWhenEmpty = true, string? format = null)
            : base(caption, value, displayWhenEmpty, format)
        {
        }
    }
}
