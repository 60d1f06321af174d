/*
 * Checks that report formats are written as their XML text and parsed back, and that XmlString
 * escaping gives back text with backslashes and line breaks unchanged.
 */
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
        // A lowercase name matches no format here, and the parse falls back to PDF.
        Assert.Equal(ReportFormat.PDF, ReportFormatClass.ParseString("txt"));   // exact match only
    }

    [Fact]
    public void TextWithBackslashesAndLineBreaksIsReadBackAsWritten()
    {
        const string text = "C:\\new\\report.txt\r\nLast line\\\n\\\\server\\share";
        Assert.Equal(text, XmlString.FromXmlString(XmlString.ToXmlString(text)));
        Assert.Equal("\\\\server\\share\r\n", XmlString.FromXmlString("\\\\server\\share\\r\\n"));   // as stored before
    }
}
