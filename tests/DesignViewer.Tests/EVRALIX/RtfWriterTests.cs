using EVRALIX.Rtf;
using EVRALIX.Workbench.Defaults;
using Xunit;

namespace DesignViewer.Tests.EvralixLib;

public class RtfWriterTests
{
    [Fact]
    public void DescriptionTextTabAndTextShareOneJustifiedParagraph()
    {
        RtfDocument doc = RtfDescriptionsHelper.CreateDocument();
        doc.AddFormattedText("a {b}\\ Ж");
        doc.AddTab();
        doc.AddFormattedText("c");

        string rtf = new RtfWriter().ToText(doc);

        Assert.StartsWith(@"{\rtf1\ansi\ansicpg1251\deff0{\fonttbl{\f0\fnil\fprq0\fcharset0 Tahoma;}{\f1\fnil\fprq0\fcharset0 Wingdings;}}", rtf);
        // Splitting on \pard and skipping the text before the first one leaves one piece per
        // paragraph, so exactly one means text, tab and text stayed together.
        Assert.Single(rtf.Split(@"\pard").Skip(1));
        Assert.Contains(@"\fi205\qj ", rtf);
        Assert.Contains(@"a \{b\}\\ \u1046?", rtf);
        Assert.Contains(@"\tab ", rtf);
        Assert.EndsWith("}", rtf);
    }
}
