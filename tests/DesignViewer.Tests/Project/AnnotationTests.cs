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
        // Any error the loader reports fails the test, including one for the Bold font style.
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
            // The handler is static, so it is cleared for the tests that follow.
            ErrorMessages.ErrorHandler = null;
        }
    }
}
