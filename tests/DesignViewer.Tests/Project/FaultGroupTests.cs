/*
 * Writes a FaultGroup with ProjectWriter.WriteEmbeddedObject into memory and reads it back with
 * ProjectReader.ReadEmbeddedObject. The writer and reader share one WorkbenchDiagnostic context
 * whose design holds a single diagnostic strategy. The test checks the description and both ID
 * lists.
 */
using System.Text;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Serialization;
using EVRALIX.Workbench;
using Xunit;

namespace DesignViewer.Tests.Project;

public class FaultGroupTests
{
    [Fact]
    public void EmbeddedFormatReadsBackWhatWasWritten()
    {
        var design = new ProjectData();
        design.DiagnosticStrategies.Add(new DiagnosticStrategy());
        var diagnostic = new WorkbenchDiagnostic { Design = design };

        var group = new FaultGroup { Description = "Replace the pump" };
        group.RootFunction_IDs.Add(11);
        group.RootFailureMode_IDs.Add(7);

        var output = new MemoryStream();
        // The using block ends before output.ToArray, so the writer is disposed before its bytes
        // are taken.
        using (var writer = new ProjectWriter(output, Encoding.UTF8) { Context = diagnostic })
            writer.WriteEmbeddedObject(group);

        using var stream = new MemoryStream(output.ToArray());
        using var reader = new ProjectReader(stream, Encoding.UTF8, diagnostic, design);
        FaultGroup back = reader.ReadEmbeddedObject<FaultGroup>();

        Assert.Equal("Replace the pump", back.Description);
        Assert.Equal(new[] { 11 }, back.RootFunction_IDs);
        Assert.Equal(new[] { 7 }, back.RootFailureMode_IDs);
        // Position equal to Length shows the reader consumed exactly the bytes the writer
        // produced, with none left over.
        Assert.Equal(stream.Length, stream.Position);
    }
}
