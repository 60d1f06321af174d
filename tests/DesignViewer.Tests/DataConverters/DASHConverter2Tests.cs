using System.Text;
using System.Xml;
using System.Xml.Linq;
using EVRALIX.DataConverters.DASH;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Workbench;
using Xunit;

namespace DesignViewer.Tests.DataConverters;

public class DASHConverter2Tests
{
    [Fact]
    public void DesignIsConvertedToLinkedNodeLists()
    {
        var test = new Test(true) { ID = 5, Name = "Pressure test" };
        DiagnosticStep step = DiagnosticStep.CreateTestStep(1, "Check pressure", test);
        step.IsDetectionTest = true;
        var procedure = new DiagnosticProcedure();
        procedure.DetectionSteps.Add(step);
        var strategy = new DiagnosticStrategy();
        strategy.PrimaryProcedures.Add(procedure);
        var design = new ProjectData();
        design.DiagnosticStrategies.Add(strategy);
        var diagnostic = new WorkbenchDiagnostic { Name = "Hydraulic Check" };
        diagnostic.Design = design;

        var converter = new DASHConverter2(diagnostic, design);
        converter.ParseDesignTODASHShapes();
        var xml = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(xml))
            converter.WriteXml(writer);

        File.WriteAllText("/tmp/conv-dash-debug.xml", xml.ToString()); // TEMP
        XElement root = XDocument.Parse(xml.ToString()).Root!;
        Assert.Equal("Hydraulic Check", (string?)root.Attribute("Name"));
        List<XElement> lists = root.Element("LocalSubfunctions")!.Elements("node_list").ToList();
        Assert.NotEmpty(lists);
        foreach (XElement list in lists)
        {
            // Every path leads to a node of the same subfunction.
            var names = list.Elements("node").Select(n => (string?)n.Attribute("name")).ToHashSet();
            foreach (XElement path in list.Descendants("path"))
                Assert.Contains(path.Value, names);
        }
    }
}
