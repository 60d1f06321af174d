/*
 * Checks save and load of project type classes, mostly as XML round trips built from two helpers:
 * Xml renders a write callback to a string, and ReaderOver wraps that string in an MlReader. The
 * distribution test goes from XML to binary and back out to XML. The appearance test reads a
 * colour from binary and then saves and loads it as XML. Each XML test checks the root element
 * with IsType before reading the data under the same name.
 */
using System.Text;
using System.Xml;
using EVRALIX.Project.Types;
using EVRALIX.Project.Types.Appearance;
using EVRALIX.Project.Types.DistributionCurves;
using EVRALIX.Project.Types.Prerequisites;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using Xunit;

namespace DesignViewer.Tests.Project;

public class TypesSaveLoadTests
{
    private static MlReader ReaderOver(string xml) => new MlReader(XmlReader.Create(new StringReader(xml)));

    /// <summary>
    /// The writer is disposed before ToString so that its buffered output has been flushed into the
    /// builder; reading the builder earlier could return incomplete XML.
    /// </summary>
    private static string Xml(Action<XmlWriter> write)
    {
        var text = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(text))
        {
            write(writer);
        }
        return text.ToString();
    }

    [Fact]
    public void CustomValuePayloadSurvivesXmlSaveAndLoad()
    {
        // The bytes span low, middle and high values, so the test fails if the payload encoding
        // drops or changes any byte.
        var value = new CustomValue { ProgID = "Acme.Gauge", SerialData = new byte[] { 0x01, 0xAB, 0xFF } };

        using MlReader reader = ReaderOver(Xml(w => value.WriteXml(w)));
        reader.IsType("CustomValue", "Error");
        CustomValue back = reader.ReadClassData<CustomValue>("CustomValue");

        Assert.Equal("Acme.Gauge", back.ProgID);
        Assert.Equal(new byte[] { 0x01, 0xAB, 0xFF }, back.SerialData);
    }

    [Fact]
    public void WeibullCurveReadsBackAsWeibullAfterBinarySave()
    {
        const string xml = "<Distribution><Name>Wear</Name><DistributionCurve><Weibull>" +
            "<ShapeParameter>1.5</ShapeParameter><ScaleParam>2000</ScaleParam></Weibull></DistributionCurve></Distribution>";
        using MlReader reader = ReaderOver(xml);
        reader.IsType("Distribution", "Error");
        Distribution distribution = reader.ReadClassData<Distribution>("Distribution");

        var stream = new MemoryStream();
        var writer = new ProjectWriter(stream, Encoding.UTF8);
        distribution.Write(writer);
        writer.Flush();
        stream.Position = 0;
        var back = new Distribution();
        back.Read(new ProjectReader(stream));

        // Assert.Single both requires exactly one curve and returns it for the type check.
        Assert.Equal(DistributionType.Weibull, Assert.Single(back.Curves).type);
        // Finding 1.5 in the XML written after the binary round trip shows that the curve's
        // parameters, not just its type, came through the binary format.
        Assert.Contains("<ShapeParameter>1.5</ShapeParameter>", Xml(w => back.WriteXml(w, "Distribution")));
    }

    /// <summary>
    /// A text colour read from the binary format and the background flag both outlive a save as XML.
    /// </summary>
    [Fact]
    public void AppearanceKeepsBackgroundAndBinaryTextColourThroughXml()
    {
        var stream = new MemoryStream();
        var writer = new ProjectWriter(stream, Encoding.UTF8);
        writer.WriteObject(new ObjectText { TextColor = SKColors.Red });
        writer.Flush();
        stream.Position = 0;
        // InBackground is set directly on the object, while the text colour only arrives through
        // the binary read below. The test therefore covers both sources of data.
        var appearance = new ObjectAppearance { ParentObject = null!, InBackground = true };
        // The data is read into the appearance's existing TextFormat instance, which is how the
        // red colour reaches the XML written afterwards.
        new ProjectReader(stream).ReadClassData(appearance.TextFormat!);

        using MlReader reader = ReaderOver(Xml(w => appearance.WriteXml(w, "Appearance")));
        reader.IsType("Appearance", "Error");
        var back = new ObjectAppearance { ParentObject = null! };
        reader.ReadObjectData(back, "Appearance");

        Assert.True(back.InBackground);
        Assert.Equal(SKColors.Red, back.TextFormat!.TextColor);
    }

    [Fact]
    public void CombinedTextStyleSurvivesXmlSaveAndLoad()
    {
        // Two flags are combined so that a style stored or parsed as a single value would fail.
        var text = new ObjectText { TextStyle = TextStyle.Bold | TextStyle.Italic };

        using MlReader reader = ReaderOver(Xml(w => text.WriteXml(w, "Text")));
        reader.IsType("Text", "Error");
        ObjectText back = reader.ReadClassData<ObjectText>("Text");

        Assert.Equal(TextStyle.Bold | TextStyle.Italic, back.TextStyle);
    }

    [Fact]
    public void PrerequisiteGroupKeepsItsOperatorsThroughXml()
    {
        var group = new PrerequisiteType();
        group.Prerequisites.Add(new TestPrerequisiteType());
        group.Prerequisites.Add(new TestPrerequisiteType());
        // A single operator joins the two prerequisites. The check after loading requires exactly
        // that one OR, with both prerequisites still present.
        group.Operators.Add(PrerequisiteOperator.OR);

        using MlReader reader = ReaderOver(Xml(w => group.WriteXml(w, "Prerequisites")));
        reader.IsType("Prerequisites", "Error");
        PrerequisiteType back = reader.ReadClassData<PrerequisiteType>("Prerequisites");

        Assert.Equal(2, back.Prerequisites.Count);
        Assert.Equal(new[] { PrerequisiteOperator.OR }, back.Operators);
    }
}
