/*
 * Round-trips a RemediationInstructions through its WriteXml into a string and back through
 * MlReader.ReadClassData. The check is that the requirement IDs keep their values and order.
 */
using System.Text;
using System.Xml;
using EVRALIX.Project.Instructions;
using EVRALIX.Xml;
using Xunit;

namespace DesignViewer.Tests.Project;

public class AbstractInstructionsTests
{
    [Fact]
    public void RequirementIDsSurviveXmlExportAndImport()
    {
        var instructions = new RemediationInstructions { Name = "Swap pump" };
        instructions.RequirementIDs.Add(4);
        instructions.RequirementIDs.Add(9);
        var text = new StringBuilder();
        // Disposing the XmlWriter at the end of the using flushes its output into the
        // StringBuilder before the text is read.
        using (XmlWriter writer = XmlWriter.Create(text))
            instructions.WriteXml(writer);

        using var reader = new MlReader(XmlReader.Create(new StringReader(text.ToString())));
        // The element name passed here must match the one WriteXml writes.
        RemediationInstructions back = reader.ReadClassData<RemediationInstructions>("RemediationInstructions");

        Assert.Equal(new[] { 4, 9 }, back.RequirementIDs);
    }
}
