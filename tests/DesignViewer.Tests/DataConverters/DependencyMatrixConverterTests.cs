/*
 * Round-trip tests for dependency matrices. A DependencyMatrixConverterCollection is written with
 * WriteXml, checked as XML, and read back with MlReader.ReadObjectData under the
 * "DependencyMatrices" root. The tests check names, descriptions, worksheet order and orientation,
 * and that an edit after loading raises UpdateRequired.
 */
using System.Text;
using System.Xml;
using System.Xml.Linq;
using EVRALIX.DataConverters.DependencyMatrix;
using EVRALIX.Xml;
using Xunit;

namespace DesignViewer.Tests.DataConverters;

public class DependencyMatrixConverterTests
{
    [Fact]
    public void MatricesAndWorksheetsAreWrittenAndReadBack()
    {
        var matrices = new DependencyMatrixConverterCollection();
        // GetNewMatrix takes the name and then the description, and it both creates and adds the
        // matrix.
        DependencyMatrixConverter matrix = matrices.GetNewMatrix("Hydraulics", "Pump and valves");
        matrix.Worksheets.GetNewWorksheet("Valves", "Valve failures");
        // The worksheets are added as Valves then Pumps, but the written XML lists Pumps before
        // Valves, so they are written in name order.
        matrix.Worksheets.GetNewWorksheet("Pumps", "Pump failures");

        var xml = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(xml))
            matrices.WriteXml(writer);

        XElement written = XDocument.Parse(xml.ToString()).Root!.Element("DependencyMatrix")!;
        Assert.Equal("Hydraulics", (string?)written.Attribute("Name"));
        Assert.Equal(new[] { "Pumps", "Valves" },
            written.Element("Worksheets")!.Elements("DependencyMatrixWorksheet").Select(w => (string?)w.Attribute("Name")));

        var loaded = new DependencyMatrixConverterCollection();
        using var reader = new MlReader(XmlReader.Create(new StringReader(xml.ToString())));
        // The reader fills the existing collection from the "DependencyMatrices" root element.
        reader.ReadObjectData(loaded, "DependencyMatrices");
        DependencyMatrixConverter back = Assert.Single(loaded);
        Assert.Equal("Pump and valves", back.Description);
        // Find looks a worksheet up by name and returns null when there is none, hence the
        // null-forgiving operator.
        Assert.Equal("Valve failures", back.Worksheets.Find("Valves")!.SheetDescription);
        Assert.Equal(2, back.Worksheets.Count());
    }

    [Fact]
    public void WorksheetOrientationIsWrittenAndReadBack()
    {
        var matrices = new DependencyMatrixConverterCollection();
        matrices.GetNewMatrix("Hydraulics", "Pump and valves").Worksheets.GetNewWorksheet("Valves", "Valve failures")
            .Orientation = MatrixOrientation.FailuresOnTop;
        var xml = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(xml))
            matrices.WriteXml(writer);

        var loaded = new DependencyMatrixConverterCollection();
        using var reader = new MlReader(XmlReader.Create(new StringReader(xml.ToString())));
        reader.ReadObjectData(loaded, "DependencyMatrices");

        Assert.Equal(MatrixOrientation.FailuresOnTop, Assert.Single(loaded).Worksheets.Find("Valves")!.Orientation);
    }

    [Fact]
    public void EditingALoadedMatrixMarksTheCollectionChanged()
    {
        var matrices = new DependencyMatrixConverterCollection();
        matrices.GetNewMatrix("Hydraulics", "Pump and valves");
        var xml = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(xml))
            matrices.WriteXml(writer);

        var loaded = new DependencyMatrixConverterCollection();
        using var reader = new MlReader(XmlReader.Create(new StringReader(xml.ToString())));
        reader.ReadObjectData(loaded, "DependencyMatrices");
        // The flag is cleared after loading, so the true read below can only come from the
        // description edit.
        loaded.ResetUpdateRequired();

        Assert.Single(loaded).Description = "Pumps only";
        Assert.True(loaded.UpdateRequired);
    }
}
