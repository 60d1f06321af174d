/*
 * Reads annotations from DiagML text through MlReader. One test checks that a font style loads
 * with no reported error. The other saves an overlay and reads it back to compare text, leader
 * points and font size.
 */
using System.Xml;
using EVRALIX.Project.Overlays;
using EVRALIX.Xml;
using Xunit;

namespace DesignViewer.Tests.Project;

public class AnnotationTests
{
    [Fact]
    public void AnnotationWithAFontStyleLoads()
    {
        const string xml = "<Annotation><Text>Check valve</Text><FontFamily>Arial</FontFamily><FontStyle>Bold</FontStyle><FontSize>10</FontSize></Annotation>";
        var errors = new List<string>();
        // Loader errors go to the static ErrorMessages handler, so it is pointed at a local list
        // here and set back to null in finally, keeping other tests free of this handler.
        ErrorMessages.ErrorHandler = (message, title) => errors.Add(title + ": " + message);
        try
        {
            using var reader = new MlReader(XmlReader.Create(new StringReader(xml)));
            Annotation annotation = reader.ReadClassData<Annotation>("Annotation");

            Assert.Empty(errors);
            Assert.Equal("Check valve", annotation.Text);
            Assert.NotNull(annotation.Font);
        }
        finally
        {
            ErrorMessages.ErrorHandler = null;
        }
    }

    [Fact]
    public void AnnotationIsKeptWhenTheOverlayIsSavedAndLoaded()
    {
        const string xml = "<Overlay><Annotation><Text>Check valve</Text><Leader><Point X=\"1\" Y=\"2\" /><Point X=\"30\" Y=\"40\" /></Leader><FontSize>10</FontSize></Annotation></Overlay>";
        Overlay overlay = ReadOverlay(xml);
        var text = new StringWriter();
        // Without the XML declaration the written text is one Overlay element, which ReadOverlay
        // parses the same way as the hand-written input.
        using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            overlay.WriteXml(writer);

        Annotation annotation = Assert.Single(ReadOverlay(text.ToString()).Annotations);
        Assert.Equal("Check valve", annotation.Text);
        Assert.Equal(2, Assert.Single(annotation.Leaders).Points.Count);
        Assert.Equal(10, annotation.Font!.Size);
    }

    private static Overlay ReadOverlay(string xml)
    {
        using var reader = new MlReader(XmlReader.Create(new StringReader(xml)));
        return reader.ReadClassData<Overlay>("Overlay");
    }
}
