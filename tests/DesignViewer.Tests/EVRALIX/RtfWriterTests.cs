using EVRALIX.Rtf;
using Xunit;

namespace DesignViewer.Tests.EvralixLib;

public class RtfWriterTests
{
    [Fact]
    public void EnumControlWordsComeFromTheirAttributes()
    {
        Assert.Equal("qj", RtfWriter.GetControlWord(RtfTextAlign.Justified));   // RtfControlWord attribute
        Assert.Equal("fprq2", RtfWriter.GetControlWord(RtfFontPitch.Variable)); // prefix + value
        Assert.Equal("pca", RtfWriter.GetControlWord(RtfDocumentCharacterSet.PCa)); // member name
    }

    [Fact]
    public void DocumentIsWrittenAsRtf()
    {
        var doc = new RtfDocument(RtfCodePage.Windows1251);
        doc.FontTable.Add(new RtfFont("Tahoma"));
        var paragraph = new RtfFormattedParagraph(new RtfParagraphFormatting(10.25f, RtfTextAlign.Justified));
        paragraph.Contents.Add(new RtfFormattedText("a {b}\\ Ж", RtfCharacterFormatting.Plain, 0, 10.25f));
        paragraph.Contents.Add(new RtfTabCharacter());
        doc.Contents.Add(paragraph);

        string rtf = new RtfWriter().ToText(doc);

        Assert.StartsWith(@"{\rtf1\ansi\ansicpg1251\deff0{\fonttbl{\f0\fnil\fprq0\fcharset0 Tahoma;}}", rtf);
        Assert.Contains(@"\pard\fi205\qj {\plain\f0\fs21 a \{b\}\\ \u1046?}\tab \par", rtf);
        Assert.EndsWith("}", rtf);
    }
}
