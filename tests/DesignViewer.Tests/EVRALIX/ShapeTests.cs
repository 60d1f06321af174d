/*
 * Paints a filled rectangle shape at a zoom factor and checks its pixels, and flips a pointing
 * shape that has no adjustment points.
 */
using EVRALIX.Draw.Shapes;
using SkiaSharp;
using Xunit;

namespace DesignViewer.Tests.EvralixLib;

public class ShapeTests
{
    [Fact]
    public void ZoomedShapeIsDrawnAtItsZoomedLocation()
    {
        // A red 20 by 20 rectangle at (10,10), painted at zoom 2, covers (20,20)-(60,60).
        var shape = new ShapeRectangle
        {
            Bounds = new SKRectI(10, 10, 30, 30),
            Orientation = new ShapeOrientation(),
            Outline = new ShapeOutline { IsVisible = false },
            Fill = new ShapeFill { FillType = FillType.Solid, Colors = new[] { SKColors.Red } },
        };
        using var bitmap = new SKBitmap(100, 100);
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(SKColors.White);

        // The zoom factor scales the bounds, so (30,30) is inside the red area and (70,70) lies
        // past its far corner at 60.
        shape.Paint(canvas, 2f);

        Assert.Equal(SKColors.Red, bitmap.GetPixel(30, 30));
        Assert.Equal(SKColors.White, bitmap.GetPixel(70, 70));
    }

    [Fact]
    public void PointingShapeWithEmptyAdjustmentPointsFlipsItsDirection()
    {
        // An empty adjustment point array leaves only the direction for the flips to change; each
        // flip must swap Left with Right or Up with Down.
        var shape = new ShapePointing1 { AdjustmentPoints = new SKPoint[0], Bounds = new SKRectI(0, 0, 100, 50) };
        shape.Direction = ShapeDirection.Left;

        shape.FlipHorizontal();
        Assert.Equal(ShapeDirection.Right, shape.Direction);

        shape.Direction = ShapeDirection.Up;
        shape.FlipVertical();
        Assert.Equal(ShapeDirection.Down, shape.Direction);
    }
}
