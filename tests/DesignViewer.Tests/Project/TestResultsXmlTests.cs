/*
 * Round-trips test-results data through XML. One test writes a TestResultsConfiguration with
 * XmlWriter and reads it back through MlReader. The other loads a results file from disk against a
 * ProjectData whose tests supply the IDs to match. Both tests check values by content, so a reader
 * that relied on position or dropped optional parts would fail.
 */
using System.Text;
using System.Xml;
using EVRALIX.Project;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Results;
using EVRALIX.Xml;
using Xunit;

namespace DesignViewer.Tests.Project;

public class TestResultsXmlTests
{
    [Fact]
    public void XmlKeepsMonitorModeOptionsAndSecondaryProcedureAssignment()
    {
        var configuration = new TestResultsConfiguration
        {
            MonitorModeLoadLastResults = true,
            MonitorModeAlwaysPrompt = true
        };
        // The reference gets only a secondary assignment, so the round trip shows that this nested
        // part is written and rebuilt by itself. The constructor argument 3 must come back as one
        // assigned procedure, with AllSecondaryProcedures false.
        configuration.TestResultsReferences.Add(new ProcedureEntryReference
        {
            SecondaryAssignment = new ProcedureEntryReference.SecondaryProcedureAssignment(3)
        });

        var text = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(text))
        {
            configuration.WriteXml(writer);
        }

        using var reader = new MlReader(XmlReader.Create(new StringReader(text.ToString())));
        // IsType checks the root element's name before ReadClassData reads its children; the
        // second argument is the title reported if the root does not match.
        Assert.True(reader.IsType("TestResultsConfiguration", "Error"));
        TestResultsConfiguration back = reader.ReadClassData<TestResultsConfiguration>("TestResultsConfiguration");

        Assert.True(back.MonitorModeLoadLastResults);
        Assert.True(back.MonitorModeAlwaysPrompt);
        var entry = Assert.IsType<ProcedureEntryReference>(back.TestResultsReferences[0]);
        Assert.NotNull(entry.SecondaryAssignment);
        Assert.False(entry.SecondaryAssignment.AllSecondaryProcedures);
        Assert.Equal(3, entry.SecondaryAssignment.AssignedSecondaryProcedure);
    }

    [Fact]
    public void ResultsLoadedOutOfTestOrderAreFoundByTestID()
    {
        var design = new ProjectData();
        design.Tests.Add(new Test(true) { ID = 1, Name = "Flow" });
        design.Tests.Add(new Test(true) { ID = 2, Name = "Pressure" });
        string file = Path.Combine(Path.GetTempPath(), "Results-" + Guid.NewGuid().ToString("N") + ".xml");
        // The file lists test 2 before test 1, the reverse of the order the design adds them, so a
        // lookup by list index instead of by ID would swap Pass and Fail.
        File.WriteAllText(file,
            "<TestResults xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"SimpleTestResults\"><Results>" +
            "<TestResult><Test_Int_ID>2</Test_Int_ID><Result>Fail</Result></TestResult>" +
            "<TestResult><Test_Int_ID>1</Test_Int_ID><Result>Pass</Result></TestResult>" +
            "</Results></TestResults>");
        try
        {
            TestResults results = TestResults.LoadXML(design, file)!;

            Assert.Equal(Result.Pass, results.FindTestResultByTestID(1)!.Result);
            Assert.Equal(Result.Fail, results.FindTestResultByTestID(2)!.Result);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
