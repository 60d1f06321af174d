/*
 * Exercises overlay vector elements under Avalonia's headless test runner. The tests cover moving
 * elements as a group or by dragging, hit testing at a DPI scale, polygon creation, painting with
 * scale and offset, and reading and writing elements as XML and in the binary project format.
 * Static state such as OverlayVector.DPI and the current culture is changed only inside try blocks
 * and restored in finally.
 */
using System.Globalization;
using System.Xml;
using Avalonia.Headless.XUnit;
using EVRALIX.Draw;
using EVRALIX.Project.Design;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.Overlays.VectorElements;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using Xunit;

namespace DesignViewer.Tests.Project;

public class OverlayVectorElementTests
{
    [AvaloniaFact]
    public void GroupDragMovesBezierCurveAndLine()
    {
        AbstractVectorElement[] elements =
        [
            new OverlayCubicBezier(new SKPoint(0, 0), new SKPoint(10, 20), new SKPoint(20, 20), new SKPoint(30, 0)),
            new OverlayCurve([new SKPoint(0, 0), new SKPoint(10, 20), new SKPoint(30, 0)], 0.5f),
            new OverlayLine(new SKPoint(0, 0), new SKPoint(30, 10)),
        ];
        foreach (var element in elements)
        {
            var vector = new OverlayVector();
            vector.AddElement(element, false);
            // UpdatePath builds Path from the added element; its bounds before the move are the
            // reference.
            vector.UpdatePath();
            SKRect before = vector.Path.Bounds;

            // The bounds must end up shifted by (100,50), checked to three decimal places, for the
            // line as well as both curve types.
            vector.GroupDragScale(new SKPoint(0, 0), 1, 1, 100, 50);

            Assert.Equal(before.Left + 100, vector.Path.Bounds.Left, 3);
            Assert.Equal(before.Top + 50, vector.Path.Bounds.Top, 3);
        }
    }

    [AvaloniaFact]
    public void CurveComesBackAsACurveAfterSaveAndLoad()
    {
        var vector = new OverlayVector();
        vector.AddElement(new OverlayCurve([new SKPoint(0, 0), new SKPoint(10, 20), new SKPoint(30, 0)], 0.5f), false);
        var text = new StringWriter();
        using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            vector.WriteXml(writer);

        using var reader = new MlReader(XmlReader.Create(new StringReader(text.ToString())));
        OverlayVector loaded = reader.ReadClassData<OverlayVector>("Vector");

        // The curve's text form names its type, point count and tension, so a loaded element read
        // back as some other type would fail this match.
        Assert.Equal("Overlay Curve: 3 Points, Tension = 0.5", Assert.Single(loaded.VectorElements).ToString());
    }

    [AvaloniaFact]
    public void DraggingTheFirstHandleOfALineMovesTheFirstPoint()
    {
        var scale = new Scale(1, 1);
        var line = new OverlayLine(new SKPoint(0, 0), new SKPoint(30, 10));
        line.BeginEditing();
        // The press at (1,1) lies next to the first point (0,0), and the drag to (5,5) moves that
        // point, giving bounds (5,5)-(30,10) with the far end untouched.
        line.AddPoint(new SKPoint(1, 1), false, scale);
        line.AddPoint(new SKPoint(5, 5), false, scale);

        Assert.Equal(new SKRect(5, 5, 30, 10), line.GetBounds());
    }

    [AvaloniaFact]
    public void DraggingTheWholeElementMovesItByThePointerStep()
    {
        var scale = new Scale(1, 1);
        AbstractVectorElement[] elements =
        [
            new OverlayLine(new SKPoint(0, 0), new SKPoint(30, 10)),
            new OverlayArc(SKRect.Create(0, 0, 30, 20), 0, 90),
            new OverlayCubicBezier(new SKPoint(0, 0), new SKPoint(10, 20), new SKPoint(20, 20), new SKPoint(30, 0)),
            new OverlayCurve([new SKPoint(0, 0), new SKPoint(10, 20), new SKPoint(30, 0)], 0.5f),
        ];
        foreach (var element in elements)
        {
            using var before = new SKPath();
            element.AddVectorToPath(before);
            element.BeginEditing();
            element.EditType = EditType.ElementDrag;
            // The pointer goes from (50,50) to (55,52) to (60,54), a total step of (10,4), which
            // the whole element must follow.
            element.AddPoint(new SKPoint(50, 50), false, scale);
            element.AddPoint(new SKPoint(55, 52), true, scale);
            element.AddPoint(new SKPoint(60, 54), false, scale);

            using var after = new SKPath();
            element.AddVectorToPath(after);
            Assert.Equal(before.Bounds.Left + 10, after.Bounds.Left, 3);
            Assert.Equal(before.Bounds.Top + 4, after.Bounds.Top, 3);
        }
    }

    [AvaloniaFact]
    public void PathPointIsHitWhereItIsDrawnAtAScaleOtherThanOne()
    {
        Scale saved = OverlayVector.DPI;
        // At DPI 2 the line from (0,0) to (30,10) is drawn ending at (60,20); a click at (61,21)
        // must hit that end and be snapped onto it through the ref argument.
        OverlayVector.DPI = new Scale(2, 2);
        try
        {
            var vector = new OverlayVector();
            vector.AddElement(new OverlayLine(new SKPoint(0, 0), new SKPoint(30, 10)), false);
            vector.UpdatePath();
            var point = new SKPointI(61, 21);

            Assert.True(vector.IsSelectablePoint(ref point, EVRALIX.Project.Layout.Rotation.None, new SKPointI(0, 0)));
            Assert.Equal(new SKPointI(60, 20), point);
        }
        finally
        {
            OverlayVector.DPI = saved;
        }
    }

    [AvaloniaFact]
    public void PolygonGoesOnAfterCloseWithOnePoint()
    {
        var scale = new Scale(1, 1);
        var polygon = new OverlayPolygon();
        polygon.BeginCreating();
        polygon.AddPoint(new SKPoint(10, 10), false, scale);
        // Close comes after the second point; the expected list keeps (10,10) and the two points
        // added later, but not (20,20).
        polygon.AddPoint(new SKPoint(20, 20), true, scale);
        polygon.Close(SegmentType.Line);

        polygon.AddPoint(new SKPoint(30, 10), false, scale);
        polygon.AddPoint(new SKPoint(20, 30), false, scale);

        Assert.Equal([new SKPoint(10, 10), new SKPoint(30, 10), new SKPoint(20, 30)], polygon.Points);
    }

    [AvaloniaFact]
    public void PathIsScaledThenMovedByTheOffset()
    {
        using var bitmap = new SKBitmap(100, 100);
        using (var canvas = new SKCanvas(bitmap))
        {
            canvas.Clear(SKColors.White);
            new OverlayRectangle(SKRect.Create(5, 5, 10, 10)).PaintPath(canvas, new Scale(2, 2), new Avalonia.Point(10, 10));
        }

        // 5 * 2 + 10: the outline's left edge is at 20, not at (5 + 10) * 2 = 30.
        int left = Enumerable.Range(0, 100).First(x => bitmap.GetPixel(x, 30) != SKColors.White);
        // The range leaves room around the expected edge at 20 for the width of the outline's
        // stroke.
        Assert.InRange(left, 17, 22);
    }

    [AvaloniaTheory]
    [InlineData("1.5", "10.25")]
    [InlineData("1,5", "10,25")]
    public void ArcReadsDecimalPointAndOwnCultureUnderDecimalComma(string x, string width)
    {
        CultureInfo saved = CultureInfo.CurrentCulture;
        // Under de-DE the decimal separator is a comma, so both point text and comma text must
        // give 1.5 and 10.25.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            string xml = $"<Arc X=\"{x}\" Y=\"2\" Width=\"{width}\" Height=\"4\" StartAngle=\"0\" SweepAngle=\"90\" />";
            using var reader = new MlReader(XmlReader.Create(new StringReader(xml)));

            var arc = new OverlayArc(reader, "Arc");

            Assert.Equal(SKRect.Create(1.5f, 2, 10.25f, 4), arc.Rectangle);
        }
        finally
        {
            CultureInfo.CurrentCulture = saved;
        }
    }

    [AvaloniaFact]
    public void SizedHotspotKeepsItsSizeThroughTheBinaryFile()
    {
        using var stream = new MemoryStream();
        var writer = new ProjectWriter(stream, System.Text.Encoding.UTF8);
        // Write returns the count of bytes it wrote, which after Flush must equal the stream
        // length.
        int reported = new OverlayHotspot(new SKPoint(10, 20), new SKSize(30, 40)).Write(writer);
        writer.Flush();
        Assert.Equal(stream.Length, reported);

        stream.Position = 0;
        var loaded = new OverlayHotspot();
        // Reading from the start of the same stream must give back both the location and the size.
        loaded.Read(new ProjectReader(stream));

        Assert.Equal(new SKPoint(10, 20), loaded.Location);
        Assert.Equal(new SKSize(30, 40), loaded.Size);
    }
}
