// Stand-in for Avalonia.Labs.Controls.SKCanvasView (the package is not served by any registry here).
// Only the members that the project calls: a control that raises PaintSurface with a Skia surface
// the size of its bounds, then draws that surface's image onto the Avalonia canvas.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using SkiaSharp;

namespace Avalonia.Labs.Controls;

public class SKPaintSurfaceEventArgs : EventArgs
{
    public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
    {
        Surface = surface;
        Info = info;
    }

    public SKSurface Surface { get; }

    public SKImageInfo Info { get; }
}

public class SKCanvasView : Control
{
    private WriteableBitmap? _frame;

    public event EventHandler<SKPaintSurfaceEventArgs>? PaintSurface;

    /// <summary>Asks for a new frame, which raises PaintSurface again.</summary>
    public void InvalidateSurface() => InvalidateVisual();

    public override void Render(DrawingContext context)
    {
        double scaling = TopLevel.GetTopLevel(this)?.RenderScaling ?? 1.0;
        int width = (int)Math.Ceiling(Bounds.Width * scaling);
        int height = (int)Math.Ceiling(Bounds.Height * scaling);
        if (width <= 0 || height <= 0)
            return;

        var info = new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul);
        var bitmap = new WriteableBitmap(new PixelSize(width, height), new Vector(96 * scaling, 96 * scaling),
            PixelFormat.Bgra8888, AlphaFormat.Premul);
        using (var buffer = bitmap.Lock())
        using (var surface = SKSurface.Create(info, buffer.Address, buffer.RowBytes))
        {
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            surface.Canvas.Flush();
        }
        context.DrawImage(bitmap, new Rect(0, 0, Bounds.Width, Bounds.Height));
        // The previous frame's bitmap is no longer drawn once this frame is recorded.
        _frame?.Dispose();
        _frame = bitmap;
    }
}
