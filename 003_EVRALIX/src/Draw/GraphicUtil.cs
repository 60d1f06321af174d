using SkiaSharp;

namespace EVRALIX.Draw
{
    /// <summary>
    /// Drawing helpers for shapes made of points.
    /// </summary>
    public static class GraphicUtil
    {
        /// <summary>
        /// Fills the closed polygon through the points, then draws its outline one pixel wide.
        /// </summary>
        public static void DrawAndFillPolygon(SKCanvas canvas, SKPoint[] points, SKColor fillColor, SKColor outlineColor)
        {
            using var path = new SKPath();
            path.AddPoly(points, true);
            using var fill = new SKPaint { Color = fillColor, Style = SKPaintStyle.Fill, IsAntialias = true };
            canvas.DrawPath(path, fill);
            using var outline = new SKPaint { Color = outlineColor, Style = SKPaintStyle.Stroke, StrokeWidth = 1, IsAntialias = true };
            canvas.DrawPath(path, outline);
        }
    }
}
