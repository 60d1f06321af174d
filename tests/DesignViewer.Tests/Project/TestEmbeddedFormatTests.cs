/*
 * Writes a Test with ProjectWriter.WriteEmbeddedObject and reads it back with ProjectReader. Both
 * use the same WorkbenchDiagnostic context over a design with one diagnostic strategy. The check
 * is that the procedure's external ID, name, description, environment and locator survive, along
 * with the test group ID.
 */
using System.Text;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Serialization;
using EVRALIX.Workbench;
using Xunit;

namespace DesignViewer.Tests.Project;

public class TestEmbeddedFormatTests
{
    [Fact]
    public void EmbeddedTestReadsBackItsNameDescriptionAndEnvironment()
    {
        var design = new ProjectData();
        design.DiagnosticStrategies.Add(new DiagnosticStrategy());
        var diagnostic = new WorkbenchDiagnostic { Design = design };

        var test = new Test(true) { ID = 5, TestGroup_ID = 2 };
        // The null-forgiving operator relies on the Test created with true having a Procedure to
        // fill in.
        test.Procedure!.String_Ext_ID = "T-5";
        test.Procedure.ExecutionEnvironment = "Bench";
        test.Procedure.Locator = "Rack 2";
        // The TestDetails object is not kept; its setters must write Name and Description into the
        // test, since both are read back from back.Procedure.
        new TestDetails(test) { DefaultName = false, Name = "Check Flow", Description = "Measure the flow" };

        var output = new MemoryStream();
        using (var writer = new ProjectWriter(output, Encoding.UTF8) { Context = diagnostic })
            writer.WriteEmbeddedObject(test);

        using var stream = new MemoryStream(output.ToArray());
        using var reader = new ProjectReader(stream, Encoding.UTF8, diagnostic, design);
        Test back = reader.ReadEmbeddedObject<Test>();

        Assert.Equal("T-5", back.Procedure!.String_Ext_ID);
        Assert.Equal("Check Flow", back.Procedure.Name);
        Assert.Equal("Measure the flow", back.Procedure.Description);
        Assert.Equal("Bench", back.Procedure.ExecutionEnvironment);
        Assert.Equal("Rack 2", back.Procedure.Locator);
        Assert.Equal(2, back.TestGroup_ID);
        // Reading stops exactly at the end of the stream, so the embedded format writes no bytes
        // the reader skips.
        Assert.Equal(stream.Length, stream.Position);
    }
}
