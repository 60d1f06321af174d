/*
 * Saves a converter with changed project and condition-set values to a temporary XML file, checks
 * the raw element structure, then loads it with LoadXml and compares the values.
 */
using System.Xml;
using System.Xml.Linq;
using EVRALIX.DataConverters.ATEasyCDN;
using Xunit;

namespace DesignViewer.Tests.DataConverters;

public class ATEasyCDNConverterTests
{
    [Fact]
    public void SavedConverterFileLoadsBackWithProjectAndConditionSet()
    {
        var converter = new ATEasyCDNConverter();
        converter.Project.Name = "Station 4";
        converter.ConditionSet.Name = "Pump";
        converter.ConditionSet.MaxNumberOfFaultsToDump = 7;
        converter.ConditionSet.RootFailuresCondition = RootFailuresCondition.MultipleOnly;

        // A GUID name keeps runs from colliding in the shared temp folder.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        try
        {
            using (XmlWriter writer = XmlWriter.Create(file))
                converter.WriteXml(writer);

            // The raw XML is checked before LoadXml, so a naming mismatch is caught even if
            // loading is lenient.
            XElement root = XDocument.Load(file).Root!;
            Assert.Equal("ATEasyCDNConverter", root.Name.LocalName);
            Assert.Equal("Pump", root.Element("ConditionSet")!.Element("Name")!.Value);

            ATEasyCDNConverter loaded = ATEasyCDNConverter.LoadXml(file);
            Assert.Equal("Station 4", loaded.Project.Name);
            Assert.Equal("Pump", loaded.ConditionSet.Name);
            Assert.Equal(7, loaded.ConditionSet.MaxNumberOfFaultsToDump);
            Assert.Equal(RootFailuresCondition.MultipleOnly, loaded.ConditionSet.RootFailuresCondition);
        }
        finally
        {
            // The finally block deletes the file even when an assertion fails.
            File.Delete(file);
        }
    }
}
