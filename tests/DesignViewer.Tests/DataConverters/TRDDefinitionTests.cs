/*
 * Round-trip tests for the report definition types. A TRDDefinition, or a
 * RevisionDetailsCollection, is written with WriteXml, and MlReader.ReadClassData reads it back
 * from its root element. The tests check that script items come out in their sort number order and
 * keep their data selection, and that revision entries with missing fields survive.
 */
using System.Text;
using System.Xml;
using System.Xml.Linq;
using EVRALIX.DataConverters.MSWordReports;
using EVRALIX.DataConverters.MSWordReports.DataFields;
using EVRALIX.DataConverters.MSWordReports.Enums;
using EVRALIX.Project.TRD;
using EVRALIX.Xml;
using Xunit;
using TRDDefinition = EVRALIX.DataConverters.MSWordReports.TRDDefinition;

namespace DesignViewer.Tests.DataConverters;

public class TRDDefinitionTests
{
    [Fact]
    public void ReportScriptIsWrittenInSortOrderAndReadBack()
    {
        var definition = new TRDDefinition(1, "Report", "Maintenance report", null);
        definition.Script.Add(new ScriptItem(2, "Body", "body.docx"));
        // The item with sort number 1 is added second, yet it is written first, so the script is
        // written in sort order.
        definition.Script.Add(new ScriptItem(1, "Cover", "cover.docx"));

        var xml = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(xml))
            definition.WriteXml(writer);

        XElement root = XDocument.Parse(xml.ToString()).Root!;
        Assert.Equal("Report", root.Element("Name")!.Value);
        Assert.Equal(new[] { "Cover", "Body" },
            root.Element("Script")!.Elements("Field").Select(f => f.Element("Name")!.Value));

        using var reader = new MlReader(XmlReader.Create(new StringReader(xml.ToString())));
        // The loaded script keeps the written order, so the file names come back as cover then
        // body.
        TRDDefinition loaded = reader.ReadClassData<TRDDefinition>("TRDDefinition");
        Assert.Equal("Maintenance report", loaded.Description);
        Assert.Equal(new[] { "cover.docx", "body.docx" }, loaded.Script.Select(s => s.Filename));
    }

    [Fact]
    public void ScriptItemDataSelectionIsKeptOnReload()
    {
        var definition = new TRDDefinition(1, "Report", "Parts report", null);
        // A data selection other than the default is set so the reload proves it was stored.
        definition.Script.Add(new ScriptItem(1, "Parts", "parts.docx") { DataSelection = DataSelection.AllParentItems });

        var xml = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(xml))
            definition.WriteXml(writer);

        using var reader = new MlReader(XmlReader.Create(new StringReader(xml.ToString())));
        TRDDefinition loaded = reader.ReadClassData<TRDDefinition>("TRDDefinition");
        Assert.Equal(DataSelection.AllParentItems, Assert.Single(loaded.Script).DataSelection);
    }

    [Fact]
    public void RevisionEntriesAreReadBackAfterSaving()
    {
        // The outer and inner elements share the name RevisionDetails, and the second entry has no
        // ReasonForChange.
        const string saved = "<RevisionDetails><RevisionDetails><Revision>B</Revision><ReasonForChange>New pump</ReasonForChange></RevisionDetails>" +
            "<RevisionDetails><Revision>C</Revision></RevisionDetails></RevisionDetails>";
        using var first = new MlReader(XmlReader.Create(new StringReader(saved)));
        // The text is read once, written, and read again, so the asserts test what WriteXml
        // produces.
        RevisionDetailsCollection revisions = first.ReadClassData<RevisionDetailsCollection>("RevisionDetails");

        var xml = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(xml))
            revisions.WriteXml(writer);

        using var reader = new MlReader(XmlReader.Create(new StringReader(xml.ToString())));
        RevisionDetailsCollection loaded = reader.ReadClassData<RevisionDetailsCollection>("RevisionDetails");
        Assert.Equal(2, loaded.Count);
        Assert.Equal("New pump", loaded[0]!.ReasonForChange);
        Assert.Equal("C", loaded[1]!.Revision);
    }
}
