using System.IO;
using EVRALIX.Draw.EMF;
using EVRALIX.Draw.EMF.GDI;
using SkiaSharp;
using Xunit;

namespace DesignViewer.Tests.EvralixLib;

public class EmfImageTests
{
    /// <summary>
    /// An enhanced metafile as [MS-EMF] lays it out: an 88-byte header, then the given records,
    /// then EMR_EOF; the header counts every record and byte.
    /// </summary>
    private static byte[] Metafile(params byte[][] records)
    {
        var body = new MemoryStream();
        foreach (var r in records) body.Write(r);
        body.Write(Record(14, 0, 0, 20));                     // EMR_EOF
        int recordCount = records.Length + 2, bytes = 88 + (int)body.Length;
        var file = new MemoryStream();
        var w = new BinaryWriter(file);
        w.Write(1u); w.Write(88u);                            // EMR_HEADER, size
        foreach (int v in new[] { 0, 0, 63, 63, 0, 0, 1667, 1667 }) w.Write(v); // bounds, frame
        w.Write(0x464D4520u); w.Write(0x10000u);              // " EMF", version
        w.Write(bytes); w.Write(recordCount);
        w.Write((ushort)2); w.Write((ushort)0);               // handles, reserved
        w.Write(0u); w.Write(0u); w.Write(0u);                // description, palette
        foreach (int v in new[] { 1024, 768, 270, 203 }) w.Write(v); // device pixels, millimetres
        w.Write(body.ToArray());
        return file.ToArray();
    }

    private static byte[] Record(uint type, params int[] values)
    {
        var m = new MemoryStream();
        var w = new BinaryWriter(m);
        w.Write(type);
        w.Write(8 + 4 * values.Length);
        foreach (int v in values) w.Write(v);
        return m.ToArray();
    }

    private static SKBitmap Draw(byte[] emf)
    {
        using var image = new EMFImage(new MemoryStream(emf));
        var bitmap = new SKBitmap(64, 64);
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(SKColors.White);
        image.Paint(canvas);
        return bitmap;
    }

    // Solid red brush as object 1, selected with the null pen, filling (10,10)-(50,40).
    private static readonly byte[][] RedRectangle =
    {
        Record(39, 1, 0, 0x0000FF, 0),                        // EMR_CREATEBRUSHINDIRECT: BS_SOLID, red COLORREF
        Record(37, 1),                                        // EMR_SELECTOBJECT brush
        Record(37, unchecked((int)0x80000008)),               // EMR_SELECTOBJECT NULL_PEN
        Record(43, 10, 10, 50, 40),                           // EMR_RECTANGLE
    };

    [Fact]
    public void FilledRectangleIsReadAndDrawn()
    {
        using var image = new EMFImage(new MemoryStream(Metafile(RedRectangle)));
        Assert.NotNull(image.Header);
        Assert.Contains(image.Records, r => r.RecordType == RecordType.EMR_RECTANGLE);

        using SKBitmap bitmap = Draw(Metafile(RedRectangle));
        Assert.Equal(SKColors.Red, bitmap.GetPixel(30, 25));
        Assert.Equal(SKColors.White, bitmap.GetPixel(5, 5));
        Assert.Equal(SKColors.White, bitmap.GetPixel(55, 45));
    }

    [Fact]
    public void PaletteQuadIsReadBlueFirst()
    {
        // An RGBQUAD palette entry for red: blue, green, red, reserved.
        using var reader = new EMFReader(new MemoryStream(new byte[] { 0x00, 0x00, 0xFF, 0x00 }), null);
        Assert.Equal(SKColors.Red, reader.ReadRGBQuad());
    }

    [Fact]
    public void UnknownRecordIsSkippedAndTheRestStillDraws()
    {
        byte[][] records = { Record(0x7FFF, 1, 2, 3, 4), RedRectangle[0], RedRectangle[1], RedRectangle[2], RedRectangle[3] };
        using SKBitmap bitmap = Draw(Metafile(records));
        Assert.Equal(SKColors.Red, bitmap.GetPixel(30, 25));
    }

    [Fact]
    public void PolyPolygonInnerPolygonIsAHoleUnderAlternateFill()
    {
        byte[][] records =
        {
            Record(19, 1),                                    // EMR_SETPOLYFILLMODE ALTERNATE
            RedRectangle[0], RedRectangle[1], RedRectangle[2],
            Record(8, 0, 0, 63, 63, 2, 8, 4, 4,               // EMR_POLYPOLYGON: bounds, 2 polygons, 8 points
                10, 10, 50, 10, 50, 50, 10, 50,               // outer square
                20, 20, 40, 20, 40, 40, 20, 40),              // inner square
        };

        using SKBitmap bitmap = Draw(Metafile(records));
        Assert.Equal(SKColors.Red, bitmap.GetPixel(15, 15));
        Assert.Equal(SKColors.White, bitmap.GetPixel(30, 30));
    }

    [Fact]
    public void WindowAndViewportOriginsPlaceTheDrawing()
    {
        // Anisotropic mapping at twice the size: device = (logical - window origin 5) * 2 + viewport origin 4,
        // so the rectangle (10,10)-(25,20) lands on (14,14)-(44,34).
        byte[][] records =
        {
            Record(17, 8),                                    // EMR_SETMAPMODE MM_ANISOTROPIC
            Record(9, 100, 100),                              // EMR_SETWINDOWEXTEX
            Record(11, 200, 200),                             // EMR_SETVIEWPORTEXTEX
            Record(10, 5, 5),                                 // EMR_SETWINDOWORGEX
            Record(12, 4, 4),                                 // EMR_SETVIEWPORTORGEX
            RedRectangle[0], RedRectangle[1], RedRectangle[2],
            Record(43, 10, 10, 25, 20),                       // EMR_RECTANGLE
        };

        using SKBitmap bitmap = Draw(Metafile(records));
        Assert.Equal(SKColors.Red, bitmap.GetPixel(42, 30));
        Assert.Equal(SKColors.White, bitmap.GetPixel(12, 20));
    }

    [Fact]
    public void CopyClipRegionLimitsTheDrawingOnAMovedCanvas()
    {
        // EMR_EXTSELECTCLIPRGN, RGN_COPY, one rectangle (10,10)-(30,40) in metafile device units.
        byte[][] records = { Record(75, 48, 5, 32, 1, 1, 16, 10, 10, 30, 40, 10, 10, 30, 40), RedRectangle[0], RedRectangle[1], RedRectangle[2], RedRectangle[3] };
        using var image = new EMFImage(new MemoryStream(Metafile(records)));
        using var bitmap = new SKBitmap(64, 64);
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(SKColors.White);
        // Drawn at half size from (32,32), as a symbol placed on a diagram.
        canvas.Translate(32, 32);
        canvas.Scale(0.5f);

        image.Paint(canvas);

        Assert.Equal(SKColors.Red, bitmap.GetPixel(42, 45));
        Assert.Equal(SKColors.White, bitmap.GetPixel(52, 45));
    }

    // Geometric solid red pen four units wide as object 1, selected.
    private static readonly byte[][] RedPen =
    {
        Record(38, 1, 0x10000, 4, 0, 0x0000FF),               // EMR_CREATEPEN: PS_GEOMETRIC | PS_SOLID, width 4, red
        Record(37, 1),                                        // EMR_SELECTOBJECT pen
    };

    [Theory]
    [InlineData(4u)]                                          // EMR_POLYLINE
    [InlineData(2u)]                                          // EMR_POLYBEZIER
    public void PlainPolylineLeavesTheCurrentPositionForLineTo(uint type)
    {
        byte[][] records =
        {
            RedPen[0], RedPen[1],
            Record(27, 10, 50),                               // EMR_MOVETOEX
            Record(type, 0, 0, 63, 63, 4, 10, 10, 20, 10, 40, 10, 50, 10), // straight along the top
            Record(54, 50, 50),                               // EMR_LINETO from (10,50), not from (50,10)
        };

        using SKBitmap bitmap = Draw(Metafile(records));
        Assert.Equal(SKColors.Red, bitmap.GetPixel(30, 50));
        Assert.Equal(SKColors.White, bitmap.GetPixel(50, 30));
    }

    [Fact]
    public void PolylineToRecordsInAPathContinueOneFigure()
    {
        // Move to (10,10), then two polyline-to records trace the square (10,10)-(50,50) as one figure.
        byte[][] records =
        {
            RedRectangle[0], RedRectangle[1], RedRectangle[2],
            Record(59),                                       // EMR_BEGINPATH
            Record(27, 10, 10),                               // EMR_MOVETOEX
            Record(6, 0, 0, 63, 63, 1, 50, 10),               // EMR_POLYLINETO
            Record(6, 0, 0, 63, 63, 2, 50, 50, 10, 50),       // EMR_POLYLINETO
            Record(60),                                       // EMR_ENDPATH
            Record(62, 0, 0, 63, 63),                         // EMR_FILLPATH
        };

        using SKBitmap bitmap = Draw(Metafile(records));
        Assert.Equal(SKColors.Red, bitmap.GetPixel(40, 15));
        Assert.Equal(SKColors.Red, bitmap.GetPixel(15, 40));
    }

    [Fact]
    public void PolylineInsideAPathBracketIsNotDrawnUntilThePathIs()
    {
        byte[][] records =
        {
            RedPen[0], RedPen[1],
            Record(59),                                       // EMR_BEGINPATH
            Record(4, 0, 0, 63, 63, 2, 10, 30, 50, 30),       // EMR_POLYLINE
            Record(60),                                       // EMR_ENDPATH, and the path is never stroked
        };

        using SKBitmap bitmap = Draw(Metafile(records));
        Assert.Equal(SKColors.White, bitmap.GetPixel(30, 30));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CopyClipRegionReplacesAnEarlierNarrowClip(bool withRegion)
    {
        // A clip of (10,10)-(20,40), then RGN_COPY with no region (reset) or with the region (30,10)-(50,40).
        byte[] copy = withRegion
            ? Record(75, 48, 5, 32, 1, 1, 16, 30, 10, 50, 40, 30, 10, 50, 40)
            : Record(75, 0, 5);
        byte[][] records =
        {
            Record(30, 10, 10, 20, 40),                       // EMR_INTERSECTCLIPRECT
            copy,                                             // EMR_EXTSELECTCLIPRGN
            RedRectangle[0], RedRectangle[1], RedRectangle[2], RedRectangle[3],
        };

        using SKBitmap bitmap = Draw(Metafile(records));
        Assert.Equal(SKColors.Red, bitmap.GetPixel(40, 25));
    }

    [Fact]
    public void CopyClipPathReplacesAnEarlierNarrowClip()
    {
        byte[][] records =
        {
            Record(30, 10, 10, 20, 40),                       // EMR_INTERSECTCLIPRECT
            Record(59),                                       // EMR_BEGINPATH
            Record(27, 30, 10),                               // EMR_MOVETOEX, then the square (30,10)-(50,40)
            Record(54, 50, 10), Record(54, 50, 40), Record(54, 30, 40), // EMR_LINETO
            Record(61),                                       // EMR_CLOSEFIGURE
            Record(60),                                       // EMR_ENDPATH
            Record(67, 5),                                    // EMR_SELECTCLIPPATH RGN_COPY
            RedRectangle[0], RedRectangle[1], RedRectangle[2], RedRectangle[3],
        };

        using SKBitmap bitmap = Draw(Metafile(records));
        Assert.Equal(SKColors.Red, bitmap.GetPixel(40, 25));
        Assert.Equal(SKColors.White, bitmap.GetPixel(25, 25));
    }
}
