using System.Text;
using System.Xml;
using EVRALIX.Project.Publishing;
using EVRALIX.Project.Types;
using EVRALIX.Project.Views;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using Xunit;

namespace DesignViewer.Tests.Project;

public class TmpRoundTrip
{
    private static string Xml(Action<XmlWriter> write)
    {
        var sb = new StringBuilder();
        using (var w = XmlWriter.Create(sb)) write(w);
        return sb.ToString();
    }
    private static MlReader Reader(string xml, string root)
    {
        var r = new MlReader(XmlReader.Create(new StringReader(xml)));
        Assert.True(r.IsType(root, "e"));
        return r;
    }

    [Fact]
    public void Category()
    {
        var c = new ViewCategory("Cat", 3) { Description = "D" };
        var d = new ViewDetails { ID = 5, HierID = 7, Page = 2, Name = "V", DefaultName = false, DisplayType = ViewDisplayType.Hidden, ViewType = ViewDetailsType.ProjectView, IncludeInFilter = false };
        c.Add(d);
        string xml = Xml(c.WriteXml);
        var back = Reader(xml, "ViewCategory").ReadClassData<ViewCategory>("ViewCategory");
        Assert.Equal((3, "Cat", "D"), (back.ID, back.Name, back.Description));
        var b = Assert.Single(back);
        Assert.Equal((5, 7, 2, "V", false, ViewDisplayType.Hidden, ViewDetailsType.ProjectView, false), (b.ID, b.HierID, b.Page, b.Name, b.DefaultName, b.DisplayType, b.ViewType, b.IncludeInFilter));
    }

    [Fact]
    public void Prim()
    {
        var p = new PrimitiveValue(PrimType.Double);
        p.Values[0].Value = "2.5";
        string xml = Xml(w => p.WriteXml(w));
        var back = Reader(xml, "PrimitiveValue").ReadClassData<PrimitiveValue>("PrimitiveValue");
        Assert.Equal(2.5, back.ToDouble());
        var ms = new MemoryStream();
        var wr = new ProjectWriter(ms, Encoding.UTF8);
        wr.WriteObject(p); wr.Flush(); ms.Position = 0;
        var b2 = new ProjectReader(ms, Encoding.UTF8).ReadObject<PrimitiveValue>();
        Assert.Equal(PrimType.Double, b2.Values[0].PrimType);
        Assert.Equal("2.5", b2.ToString());
    }

    [Fact]
    public void Dash()
    {
        var o = new DASHPublishingOptions();
        o.SetValues("P", "/d", "1.0.0", false);
        string xml = Xml(o.WriteXml);
        var back = new DASHPublishingOptions();
        Reader(xml, "DASHPublishOptions").ReadObjectData(back, "DASHPublishOptions");
        Assert.Equal(("P", "/d", "1.0.0", false), (back.ProjectName, back.PublishDirectory, back.Version, back.IncludeDiagnostics));
        var ms = new MemoryStream();
        var wr = new ProjectWriter(ms, Encoding.UTF8);
        int n = wr.WriteObject(o); wr.Flush(); ms.Position = 0;
        var b2 = new ProjectReader(ms, Encoding.UTF8).ReadObject<DASHPublishingOptions>();
        Assert.Equal(("P", "1.0.0"), (b2.ProjectName, b2.Version));
        Assert.Equal(ms.Length, ms.Position);
    }
}
