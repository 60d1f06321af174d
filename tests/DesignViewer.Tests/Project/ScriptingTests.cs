/*
 * Round-trips scripting objects through the binary ProjectWriter/ProjectReader pair and through
 * XML written with XmlWriter and read with MlReader, then checks the fields that come back. Each
 * binary test writes to an in-memory stream, flushes, rewinds and reads with a new reader. The
 * dock test loads the same object both ways and applies one check to each copy.
 */
using System.Text;
using System.Xml;
using EVRALIX.Project.Scripting;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using Xunit;

namespace DesignViewer.Tests.Project;

public class ScriptingTests
{
    [Fact]
    public void ScriptScopeReadsBackItsIDsAndLeavesTheNextValue()
    {
        var scope = new ScriptScope { Rule = ScriptScopeRule.SpecifiedSteps };
        scope.IDs.AddRange(new[] { 3, 8 });
        var stream = new MemoryStream();
        var writer = new ProjectWriter(stream, Encoding.UTF8);
        scope.Write(writer);
        // The extra 77 after the scope is a sentinel: reading it back at the end proves Read
        // consumed exactly the scope's bytes, no more and no fewer.
        writer.Write(77);
        writer.Flush();

        // Rewind after flushing; otherwise the reader would start at the end of the written data.
        stream.Position = 0;
        var reader = new ProjectReader(stream);
        var back = new ScriptScope();
        back.Read(reader);

        Assert.Equal(ScriptScopeRule.SpecifiedSteps, back.Rule);
        Assert.Equal(new[] { 3, 8 }, back.IDs);
        Assert.Equal(77, reader.ReadInt32());
    }

    [Fact]
    public void EditingALoadedInnerDockMarksTheOuterDock()
    {
        // The nesting is what the test needs: the edit goes to the inner dock, and the flag is
        // checked on the outer one.
        var outer = new DockReference { InnerDock = new DockReference() };

        var stream = new MemoryStream();
        var writer = new ProjectWriter(stream, Encoding.UTF8);
        writer.WriteObject(outer);
        writer.Flush();
        stream.Position = 0;
        DockReference fromFile = new ProjectReader(stream).ReadObject<DockReference>();

        var text = new StringBuilder();
        using (XmlWriter xml = XmlWriter.Create(text))
        {
            outer.WriteXml(xml);
        }
        using var mlReader = new MlReader(XmlReader.Create(new StringReader(text.ToString())));
        DockReference fromXml = mlReader.ReadClassData<DockReference>("DockReference");

        // The same edit and assertion run on both load paths, so a dock that loses the link to its
        // outer dock in either the binary or the XML reader fails the test.
        foreach (DockReference loaded in new[] { fromFile, fromXml })
        {
            loaded.InnerDock.DockProportion = 0.25;
            Assert.True(loaded.UpdateRequired);
        }
    }

    [Fact]
    public void LayoutKeepsItsObjectAndParentThroughXml()
    {
        var layout = new ViewPanelLayout(5) { ObjectType = ScriptObjectType.Test, ObjectID = 42, ParentID = 7 };
        var text = new StringBuilder();
        using (XmlWriter xml = XmlWriter.Create(text))
        {
            layout.WriteXml(xml);
        }

        using var reader = new MlReader(XmlReader.Create(new StringReader(text.ToString())));
        ViewPanelLayout back = reader.ReadClassData<ViewPanelLayout>("ViewPanelLayout");

        Assert.Equal(ScriptObjectType.Test, back.ObjectType);
        Assert.Equal(42, back.ObjectID);
        Assert.Equal(7, back.ParentID);
    }
}
