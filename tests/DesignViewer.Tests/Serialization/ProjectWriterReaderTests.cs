/*
 * Round-trips objects through ProjectWriter and ProjectReader over a MemoryStream: write, Flush,
 * rewind to position 0, then read with a new reader. Several tests end by checking that the
 * position equals the length, which shows the reader consumed exactly the bytes the writer
 * produced. Null objects, null lists, truncated streams, nested items and collections holding a
 * derived type are covered.
 */
using System.Text;
using EVRALIX.Project;
using EVRALIX.Project.Info;
using EVRALIX.Project.References;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using SkiaSharp;
using Xunit;

namespace DesignViewer.Tests.Serialization;

public class ProjectWriterReaderTests
{
    [Fact]
    public void ObjectWrittenAfterEncodingHeaderReadsBack()
    {
        // The accented letter and the check mark are outside ASCII, so a reader left on the wrong
        // encoding would read back a different label.
        var label = new ColorLabel(SKColors.Crimson, "Pompe à eau ✓", ColorLabelType.Standard)
        {
            Parent_Item_ID = 1042, Parent_Object_ID = 7, IsPipe = true, Instance_ID = "inst-9"
        };
        var stream = new MemoryStream();
        var writer = new ProjectWriter(stream, Encoding.UTF8);
        // The same header ProjectData.Save writes: the encoding name, then the body in that encoding.
        writer.WriteString(Encoding.Unicode.WebName);
        // The header string was written in UTF-8, the constructor's encoding; only the body after
        // it uses UTF-16. The reader mirrors this by reading the name with UTF-8 before it
        // switches.
        writer.TextEncoding = Encoding.Unicode;
        writer.WriteObject(label);
        writer.Flush();

        stream.Position = 0;
        var reader = new ProjectReader(stream, Encoding.UTF8);
        reader.TextEncoding = Encoding.GetEncoding(reader.ReadString());
        ColorLabel back = reader.ReadObject<ColorLabel>();

        Assert.Equal(label.Label, back.Label);
        Assert.Equal(label.Instance_ID, back.Instance_ID);
        Assert.Equal(SKColors.Crimson, back.Color);
        Assert.Equal((1042, 7, true), (back.Parent_Item_ID, back.Parent_Object_ID, back.IsPipe));
        Assert.Equal(stream.Length, stream.Position);
    }

    [Fact]
    public void FaultGroupInfoDesignReadsBackAsAFaultGroupDesign()
    {
        var designs = new InfoDesignCollection();
        designs.Add(new FaultGroupInfoDesign { DisplayItemDetails = true });
        var stream = new MemoryStream();
        var writer = new ProjectWriter(stream, Encoding.UTF8);
        designs.Write(writer);
        writer.Flush();

        stream.Position = 0;
        var back = new InfoDesignCollection();
        back.Read(new ProjectReader(stream));

        // The collection must keep each entry's derived type, since reading back any type other
        // than FaultGroupInfoDesign fails the IsType check.
        Assert.True(Assert.IsType<FaultGroupInfoDesign>(Assert.Single(back)).DisplayItemDetails);
        Assert.Equal(stream.Length, stream.Position);
    }

    [Fact]
    public void NullObjectsAndNullListReadBackAsNull()
    {
        var stream = new MemoryStream();
        var writer = new ProjectWriter(stream, Encoding.UTF8);
        writer.WriteObject(null);
        writer.WriteList<ColorLabel>(null);
        // Two entries are written, a ColorLabel and a null. The list read back is expected to hold
        // a single entry, so the null entry does not come back.
        writer.WriteList(new List<ColorLabel> { new ColorLabel(), null });
        writer.Flush();

        stream.Position = 0;
        var reader = new ProjectReader(stream);
        Assert.Null(reader.ReadObject<ColorLabel>());
        Assert.Null(reader.ReadList<ColorLabel>());
        Assert.Single(reader.ReadList<ColorLabel>());
    }

    [Fact]
    public void ReadingPastTheEndThrows()
    {
        var stream = new MemoryStream();
        var writer = new ProjectWriter(stream, Encoding.UTF8);
        writer.WriteObject(new ColorLabel());
        writer.Flush();

        // The range [..^3] drops the last three bytes, so the object's data ends early. ReadObject
        // must throw EndOfStreamException rather than return a partly filled object.
        var truncated = new MemoryStream(stream.ToArray()[..^3]);
        Assert.Throws<EndOfStreamException>(() => new ProjectReader(truncated).ReadObject<ColorLabel>());
    }

    [Fact]
    public void ProjectItemsAndTheirSubItemsReadBack()
    {
        var items = new ProjectItemCollection();
        ProjectItem pump = ProjectItem.NewProjectItem(1, "Pump", null, null);
        items.Add(pump);
        // The valve gets pump as its parent and is added to pump's SubItems, not to the
        // collection, so it must come back nested one level down.
        pump.SubItems.Add(ProjectItem.NewProjectItem(2, "Valve", pump, null));
        var stream = new MemoryStream();
        var writer = new ProjectWriter(stream, Encoding.UTF8);
        items.Write(writer);
        writer.Flush();

        stream.Position = 0;
        var back = new ProjectItemCollection();
        back.Read(new ProjectReader(stream));

        Assert.Equal("Pump", Assert.Single(back.Cast<ProjectItem>()).Name);
        Assert.Equal("Valve", Assert.Single(back[0].SubItems.Cast<ProjectItem>()).Name);
    }

    [Fact]
    public void DocumentReferenceReadsBackWithItsDesignLinks()
    {
        var document = new DocumentReference(1, false, "manual.pdf", "Manual", "pdf");
        // The DocumentReference enumerates its design links. This link has a null first argument,
        // a reference name and a page topic, and both strings are checked after the round trip.
        document.AddDesignReference(null, "Intro", "3", false);
        var stream = new MemoryStream();
        var writer = new ProjectWriter(stream, Encoding.UTF8);
        writer.WriteObject(document);
        writer.Flush();

        stream.Position = 0;
        DocumentReference back = new ProjectReader(stream).ReadObject<DocumentReference>();

        Assert.Equal("Manual", back.Name);
        DesignReference link = Assert.Single(back.Cast<DesignReference>());
        Assert.Equal(("Intro", "3"), (link.ReferenceName, link.PageTopic));
        Assert.Equal(stream.Length, stream.Position);
    }
}
