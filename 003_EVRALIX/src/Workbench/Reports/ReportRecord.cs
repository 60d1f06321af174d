/*
 * Holds one captioned report value with an optional format string and a DisplayWhenEmpty flag that
 * defaults to true. All of these are set only through the constructor.
 */
namespace EVRALIX.Workbench.Reports
{
    public class ReportRecord
    {
        public ReportRecord(string caption, object value, bool displayWhenEmpty = true, string? format = null)
        {
            Caption = caption;
            Value = value;
            Format = format;
            DisplayWhenEmpty = displayWhenEmpty;
        }

        public string Caption { get; private set; }
        public object Value { get; private set; }

        public string? Format { get; private set; }

        public bool DisplayWhenEmpty { get; private set; }
    }
}
