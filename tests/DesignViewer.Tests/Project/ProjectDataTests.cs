/*
 * Loads a shipped DiagML sample of a pump station and checks its items, ports, net, test procedure
 * and hierarchy. It then checks that binary save and load, DiagML export under chosen cultures,
 * and edits to port types, color labels and failure probability all survive a round trip. It also
 * checks that a non-DiagML file is refused with a titled error, and how views mark themselves for
 * saving and share overlays with their copies.
 */
using System.Globalization;
using System.Xml;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Design.ports;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Implement;
using EVRALIX.Project.Tests.Implement.Details;
using EVRALIX.Project.Types;
using EVRALIX.Project.Views;
using EVRALIX.Xml;
using SkiaSharp;
using Xunit;

namespace DesignViewer.Tests.Project;

public class ProjectDataTests
{
    /// <summary>
    /// The sample is read from the Project/Data folder under the test output directory.
    /// </summary>
    private static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "Project", "Data", "PumpStation.xml");

    /// <summary>Loads the shipped DiagML file, failing on any error the loader reports.</summary>
    private static ProjectData LoadSample()
    {
        var errors = new List<string>();
        // The static handler is cleared in finally so it does not outlive this load.
        ErrorMessages.ErrorHandler = (message, title) => errors.Add(title + ": " + message);
        try
        {
            ProjectData design = ProjectData.LoadXML(Sample);
            Assert.Empty(errors);
            Assert.NotNull(design);
            return design;
        }
        finally
        {
            ErrorMessages.ErrorHandler = null;
        }
    }

    private static void AssertPumpStation(ProjectData design)
    {
        Assert.Equal("Pump Station", design.Name);
        // Item order is part of the check: the root item comes first, then the pump and the valve.
        Assert.Equal(new[] { "Pump Station", "Pump", "Valve" }, design.Items.Select(i => i.Name));

        Item pump = design.Items.Find(1001);
        // The pump's parent is 1000, the same ID that names the top of the hierarchy below.
        Assert.Equal(1000, pump.Parent_Item_ID);
        Assert.Equal("Outlet", Assert.Single(pump.Ports).Name);
        Assert.Equal("Inlet", Assert.Single(design.Items.Find(1002).Ports).Name);
        // The sample draws nothing, so no item has an appearance to paint.
        Assert.Empty(design.Items.Where(i => i.Appearance != null).Select(i => i.Name));

        Net line = Assert.Single(design.Nets);
        Assert.Equal("Water Line", line.Name);
        // Sorting the names in descending order puts Outlet before Inlet, so the check does not
        // depend on the order in which the net stores its ports.
        Assert.Equal(new[] { "Outlet", "Inlet" }, line.Ports.Select(p => p.Name).OrderByDescending(n => n));
        // Each port of the net carries the net's ID back.
        Assert.All(line.Ports, p => Assert.Equal(line.ID, p.NetID));

        TestProcedure procedure = Assert.Single(design.TestProcedures);
        Assert.Equal("Check Flow", procedure.Name);
        // The one test refers to the one procedure by its ID.
        Assert.Equal(procedure.ID, Assert.Single(design.Tests).TestProcedure_ID);

        // The top of the hierarchy is named after the unit under test.
        Assert.Equal("Pump Station", design.HierDataCollection.Find(1000).Name);
    }

    [Fact]
    public void LoadXmlReadsTheDiagMLDesign()
    {
        AssertPumpStation(LoadSample());
    }

    [Fact]
    public void LoadXmlReadsATestActionWithItsMessage()
    {
        TestAction action = Assert.Single(LoadSample().TestActions);

        Assert.Equal(TestActionType.Message, action.ActionType);
        MessageDetails details = Assert.IsType<MessageDetails>(action.Details);
        Assert.Equal("Open the valve and watch the flow gauge.", details.Message.Text);
        Assert.Equal("Done", Assert.Single(details.Buttons));
    }

    [Fact]
    public void SaveThenLoadGivesBackTheDesign()
    {
        ProjectData design = LoadSample();
        // A GUID in the name keeps parallel runs from sharing a file; finally deletes it.
        string file = Path.Combine(Path.GetTempPath(), "PumpStation-" + Guid.NewGuid().ToString("N") + ".pd");
        try
        {
            design.Save(file, false, false);
            ProjectData back = ProjectData.Load(file);

            Assert.NotNull(back);
            AssertPumpStation(back);
            // Load sets Filename to the path it read from.
            Assert.Equal(file, back.Filename);
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>Exports the design as DiagML in writeCulture and loads that file in readCulture.</summary>
    private static ProjectData ExportAndLoad(ProjectData design, string writeCulture = "", string readCulture = "")
    {
        string file = Path.Combine(Path.GetTempPath(), "PumpStation-" + Guid.NewGuid().ToString("N") + ".xml");
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            // An empty culture name is the invariant culture, which the defaults use for both
            // writing and reading.
            CultureInfo.CurrentCulture = new CultureInfo(writeCulture);
            using (XmlWriter writer = XmlWriter.Create(file))
            {
                design.WriteXml(writer);
            }
            // The culture is switched only after the writer is closed, so the file is fully
            // written under the write culture and loaded under the read culture.
            CultureInfo.CurrentCulture = new CultureInfo(readCulture);
            return ProjectData.LoadXML(file);
        }
        finally
        {
            // The caller's culture is restored and the temporary file deleted even when writing or
            // loading throws.
            CultureInfo.CurrentCulture = culture;
            File.Delete(file);
        }
    }

    [Fact]
    public void ExportedXmlKeepsThePortTypes()
    {
        ProjectData design = LoadSample();
        // The sample's ports are given types that the test then expects to survive export.
        design.Items.Find(1001).Ports[0].PortType = PortType.Output;
        design.Items.Find(1002).Ports[0].PortType = PortType.Input;

        ProjectData back = ExportAndLoad(design);

        Assert.Equal(PortType.Output, Assert.Single(back.Items.Find(1001).Ports).PortType);
        Assert.Equal(PortType.Input, Assert.Single(back.Items.Find(1002).Ports).PortType);
    }

    [Fact]
    public void ExportedXmlKeepsTheColorLabels()
    {
        ProjectData design = LoadSample();
        design.ColorLabels.Net_Labels.Add(new ColorLabel(SKColors.Blue, "Water", ColorLabelType.Standard));

        ProjectData back = ExportAndLoad(design);

        Assert.Contains(back.ColorLabels.Net_Labels, l => l.Label == "Water");
    }

    [Theory]
    [InlineData("de-DE")]
    [InlineData("en-US")]
    public void XmlExportedWithADecimalCommaKeepsTheFailureProbability(string readCulture)
    {
        ProjectData design = LoadSample();
        design.Items.Find(1001).RelativeFailProb = 0.25;

        // 0.25 is written while the decimal separator is a comma, and must read back as 0.25 under
        // both a comma culture and a point culture.
        ProjectData back = ExportAndLoad(design, "de-DE", readCulture);

        Assert.Equal(0.25, back.Items.Find(1001).RelativeFailProb);
    }

    [Fact]
    public void LoadXmlRefusesAFileThatIsNotDiagML()
    {
        string file = Path.Combine(Path.GetTempPath(), "NotDiagML-" + Guid.NewGuid().ToString("N") + ".xml");
        // A well-formed XML file whose root is Drawing, not a DiagML design.
        File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Drawing><Name>x</Name></Drawing>");
        string title = null;
        ErrorMessages.ErrorHandler = (message, t) => title = t;
        try
        {
            // LoadXML returns null instead of throwing and reports through the handler, whose
            // title is captured.
            Assert.Null(ProjectData.LoadXML(file));
            Assert.Equal("Error - Invalid DiagML File", title);
        }
        finally
        {
            ErrorMessages.ErrorHandler = null;
            File.Delete(file);
        }
    }

    [Fact]
    public void RenamingAViewWithoutOverlaysMarksItForSaving()
    {
        var view = new ProjectView();
        view.Name = "Front Panel";
        Assert.True(view.UpdateRequired);

        view.ResetUpdateRequired();
        // A view with no overlays is renamed through its hierarchy reference with a null first
        // argument, and must still be flagged.
        view.SetHierReferenceName(null!, "Rear Panel", 0);
        Assert.True(view.UpdateRequired);

        // Reading a saved view is not an edit.
        using var reader = new MlReader(XmlReader.Create(new StringReader("<ProjectView><ID>3</ID><Name>Front Panel</Name></ProjectView>")));
        ProjectView loaded = reader.ReadClassData<ProjectView>("ProjectView");
        Assert.Equal("Front Panel", loaded.Name);
        // A name set while reading must not leave the loaded view flagged.
        Assert.False(loaded.UpdateRequired);
    }

    [Fact]
    public void DisposingAViewCopyLeavesTheOriginalItsOverlays()
    {
        var view = new ProjectView();
        view.OverlayReferenceList.Add(new OverlayReference { Filename = "front.ovl" });

        ((ProjectView)view.MakeViewCopy()).Dispose();

        Assert.Equal("front.ovl", Assert.Single(view.OverlayReferenceList).Filename);
    }
}
