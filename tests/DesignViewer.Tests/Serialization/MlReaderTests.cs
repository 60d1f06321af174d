/*
 * Checks MlReader against text written by the report objects' own WriteXml and against
 * hand-written XML. Each test builds the reader with ReaderOver, checks the root with IsType, then
 * reads with ReadClassData using the same element name. The error tests install a handler on the
 * static ErrorMessages.ErrorHandler and reset it to null in finally, so the handler does not leak
 * into other tests.
 */
using System.Text;
using System.Xml;
using Avalonia.Media;
using EVRALIX.Reports;
using EVRALIX.Xml;
using Xunit;

namespace DesignViewer.Tests.Serialization;

public class MlReaderTests
{
    private static MlReader ReaderOver(string xml) => new MlReader(XmlReader.Create(new StringReader(xml)));

    [Fact]
    public void TableWrittenByWriteXmlReadsBack()
    {
        var table = new TableObject(new[] { "Name", "Value" }, new[] { 120, 80 }, true);
        table.Columns[1].CellValuesTextAlign = HorizontalAlignment.Right;
        TableRow row = table.GetNewRow();
        // The angle brackets must be escaped on write and restored on read, so this value checks
        // that cell text containing markup characters survives intact.
        row.Cells[0].Value = "Pump <A>";
        row.Cells[1].TextColor = Colors.Red;

        var text = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(text))
        {
            table.WriteXml(writer);
        }

        using MlReader reader = ReaderOver(text.ToString());
        Assert.True(reader.IsType("Table", "Error"));
        TableObject back = reader.ReadClassData<TableObject>("Table");

        Assert.True(back.UseAltRowColors);
        Assert.Equal(new[] { "Name", "Value" }, back.Columns.Select(c => c.Caption));
        Assert.Equal(new[] { 120, 80 }, back.Columns.Select(c => c.Width));
        Assert.Equal(HorizontalAlignment.Right, back.Columns[1].CellValuesTextAlign);
        Assert.Equal("Pump <A>", back.Rows[0].Cells[0].Value);
        Assert.Equal(Colors.Red, back.Rows[0].Cells[1].TextColor);
    }

    [Fact]
    public void TextObjectWrittenByWriteXmlKeepsItsColourAndStrikeout()
    {
        var textObject = new TextObject("Pump failed", 12, Colors.Red, isStrikeout: true);

        var text = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(text))
        {
            textObject.WriteXml(writer);
        }

        using MlReader reader = ReaderOver(text.ToString());
        Assert.True(reader.IsType("TextObject", "Error"));
        TextObject back = reader.ReadClassData<TextObject>("TextObject");

        Assert.Equal(Colors.Red, back.TextColor);
        Assert.True(back.IsStrikeout);
    }

    [Fact]
    public void UnknownElementIsSkippedAndMissingOnesKeepDefaults()
    {
        // Width sits inside the unknown Extra element, so skipping Extra must skip it as well: the
        // column keeps its default width of 100, not 5. The spaces around Flow are expected to be
        // trimmed. CaptionTextAlign is absent and must stay Center.
        const string xml = "<Column><Caption> Flow </Caption><Extra><Width>5</Width></Extra><Fill>True</Fill></Column>";
        using MlReader reader = ReaderOver(xml);
        reader.IsType("Column", "Error");
        TableColumn column = reader.ReadClassData<TableColumn>("Column");

        Assert.Equal("Flow", column.Caption);
        Assert.Equal(100, column.Width);
        Assert.True(column.Fill);
        Assert.Equal(HorizontalAlignment.Center, column.CaptionTextAlign);
    }

    [Fact]
    public void WrongRootIsReportedAndRefused()
    {
        string title = null;
        ErrorMessages.ErrorHandler = (message, t) => title = t;
        try
        {
            using MlReader reader = ReaderOver("<Rows/>");
            // IsType returns false for a root named Rows and passes the given title to the
            // handler.
            Assert.False(reader.IsType("Table", "Error - Invalid Table"));
            Assert.Equal("Error - Invalid Table", title);
        }
        finally
        {
            ErrorMessages.ErrorHandler = null;
        }
    }

    [Fact]
    public void DetailTypeFromBadTextIsNull()
    {
        var titles = new List<string>();
        ErrorMessages.ErrorHandler = (message, title) => titles.Add(title);
        try
        {
            // Two failures are given: text cut off inside Caption, and a well-formed document with
            // the wrong root. Both return null, yet the handler is called only once in total, with
            // a title built from the type name.
            Assert.Null(MlReader.LoadDetailType<TableColumn>("Column", "<Column><Caption>", null));
            Assert.Null(MlReader.LoadDetailType<TableColumn>("Column", "<Row/>", null));
            Assert.Equal(new[] { "Error - TableColumn Read Error" }, titles);
        }
        finally
        {
            ErrorMessages.ErrorHandler = null;
        }
    }
}
