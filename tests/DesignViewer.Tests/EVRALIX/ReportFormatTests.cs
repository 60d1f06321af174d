using EVRALIX.Reports;
using Xunit;

namespace DesignViewer.Tests.EvralixLib;

public class ReportFormatTests
{
    [Fact]
    public void StringValueIsWrittenAndParsedBack()
    {
        Assert.Equal("TXT", ReportFormat.PlainText.ToXmlString());
        Assert.Equal(ReportFormat.PlainText, ReportFormatClass.ParseString("TXT"));
        // Parsing is case-sensitive, and a string it does not match falls back to PDF.
        Assert.Equal(ReportFormat.PDF, ReportFormatClass.ParseString("txt"));   // exact match only
    }
}
