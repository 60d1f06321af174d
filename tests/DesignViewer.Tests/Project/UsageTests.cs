/*
 * Checks that a Usage whose UsageType joins two flag values with bitwise OR is written to XML and
 * read back with both flags, not just one of them.
 */
using System.Text;
using System.Xml;
using EVRALIX.Project.Overlays;
using EVRALIX.Xml;
using Xunit;

namespace DesignViewer.Tests.Project;

public class UsageTests
{
    [Fact]
    public void CombinedUsageTypeSurvivesSaveAndLoad()
    {
        var usage = new Usage { UsageType = UsageType.Diagnostic | UsageType.Test };
        var text = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(text))
            usage.WriteXml(writer);

        using var reader = new MlReader(XmlReader.Create(new StringReader(text.ToString())));
        Usage back = reader.ReadClassData<Usage>("Usage");

        Assert.Equal(UsageType.Diagnostic | UsageType.Test, back.UsageType);
    }
}
