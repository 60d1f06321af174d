/*
 * Avalonia control that hosts a ViewLayout: a Grid holding a render surface and two scroll bars.
 * On each render pass the surface adds a custom draw operation, which leases the Skia canvas and
 * calls PaintDevice so the layout can paint in device pixels. Zoom changes from the layout reset
 * the scroll bar ranges, and scroll bar moves update the scroll position. _syncingScroll keeps
 * values written by code from being read back as user scrolling. Pointer input is converted to
 * device pixels and becomes hover, click selection, a double-click that opens an assembly, or a
 * drag box that zooms to the dragged area.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Skia;
using EVRALIX.Project.Design;
using EVRALIX.Project.Events;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Design.symbols;
using EVRALIX.Project.Types;
using EVRALIX.Utility;
using SkiaSharp;
using System;

namespace EVRALIX.Project.Viewers
{
   /// <summary>
   /// Canvas control for a ViewLayout: the layout paints into an SKCanvas obtained
   /// from the drawing context, and mouse input is translated into selection and
   /// zoom calls on the attached ViewLayout.
   /// </summary>
   public partial class ViewCanvas : Grid, IViewCanvas, IViewControl, IViewZoomController
   {
      /// <summary>
      /// Registered as a direct property so ViewLayout can be bound; reads and writes go through
      /// the CLR property below.
      /// </summary>
      public static readonly DirectProperty<ViewCanvas, ViewLayout> ViewLayoutProperty =
         AvaloniaProperty.RegisterDirect<ViewCanvas, ViewLayout>(
            nameof(ViewLayout), o => o.ViewLayout, (o, v) => o.ViewLayout = v);

      /// <summary>The OS draw surface the scalable vector view is rendered onto.</summary>
      private sealed class RenderSurface : Control
      {
         private readonly ViewCanvas _owner;
         /// <summary>
         /// Clipping keeps painting inside the surface cell so it never draws under the scroll
         /// bars.
         /// </summary>
         public RenderSurface(ViewCanvas owner)
         {
            _owner = owner;
            ClipToBounds = true;
         }

         /// <summary>
         /// Adds a fresh draw operation sized to the surface; the real drawing happens later, when
         /// the operation's Render runs.
         /// </summary>
         public override void Render(DrawingContext context)
         {
            context.Custom(new ViewDrawOp(new Rect(Bounds.Size), _owner));
         }
      }

      private sealed class ViewDrawOp : ICustomDrawOperation
      {
         private Rect _bounds;
         private ViewCanvas _owner;
         public ViewDrawOp(Rect bounds, ViewCanvas owner)
         {
            _bounds = bounds;
            _owner = owner;
         }
         public Rect Bounds
         {
            get { return _bounds; }
         }

         public bool HitTest(Point p)
         {
            return _bounds.Contains(p);
         }

         /// <summary>
         /// Because no two operations compare equal, a new operation is never treated as the same
         /// as the last one.
         /// </summary>
         public bool Equals(ICustomDrawOperation other)
         {
            return false;
         }

         public void Dispose()
         {
         }

         /// <summary>
         /// Without the Skia lease feature nothing is drawn. The lease is disposed as soon as
         /// PaintDevice returns.
         /// </summary>
         public void Render(ImmediateDrawingContext context)
         {
            ISkiaSharpApiLeaseFeature skia = context.TryGetFeature<ISkiaSharpApiLeaseFeature>();
            if (skia == null)
               return;
            using (ISkiaSharpApiLease lease = skia.Lease())
               _owner.PaintDevice(lease.SkCanvas);
         }
      }

      private readonly RenderSurface _surface;
      private readonly ScrollBar _vScroll;
      private readonly ScrollBar _hScroll;
      /// <summary>
      /// True while code itself writes scroll bar values, so OnScrollBarChanged ignores the change
      /// notifications those writes cause.
      /// </summary>
      private bool _syncingScroll;

      private ZoomMode _zoomMode;
      private ViewLayout _viewLayout;

      // Rubber-band (box-pan) selection state, all in device pixels.
      private bool _leftPressed;
      private bool _boxDragging;
      private SKPoint _pressPoint;
      private SKPoint _boxStart;
      private SKPoint _boxEnd;
      /// <summary>
      /// Distance in device pixels a press must move on either axis before it counts as a box drag.
      /// ZoomToBox also uses it as the smallest box size it will zoom to.
      /// </summary>
      private const float DragThreshold = 5f;

      /// <summary>
      /// Current scroll offset in the same units as the scroll bar values, which UpdateScrollBars
      /// sets to overflow divided by zoom.
      /// </summary>
      private SKPoint _scrollPosition = SKPoint.Empty;

      // The render scale is queried from the visual tree, which Avalonia only permits on the
      // UI thread. Cached so the render pass can use it safely from the render thread.
      private double _cachedRenderScale = 1d;
      private double RenderScale
      {
         get
         {
            // Outside the visual tree there is no top level and the scale reads as 0, so the last
            // good value (at first 1) is used. On a 150% display this gives 1.5.
            double scale = TopLevel.GetTopLevel(this)?.RenderScaling ?? 0d;
            if (scale > 0d)
               _cachedRenderScale = scale;
            return _cachedRenderScale;
         }
      }

      public SKColor BackgroundColor { get; set; } = new SKColor(240, 240, 240);

      public IEditingControl EditableElement { get; set; }

      public event EventHandler Resize;
      public event EventHandler ZoomModeChanged;
      public event AssemblyOpenSelectionHandler AssemblyOpenSelection;
      public ViewCanvas()
      {
         // A two-by-two grid: the surface fills the star-sized cell, the vertical bar takes the
         // Auto column on the right, and the horizontal bar takes the Auto row at the bottom.
         ColumnDefinitions = new ColumnDefinitions("*,Auto");
         RowDefinitions = new RowDefinitions("*,Auto");

         _surface = new RenderSurface(this);
         Grid.SetColumn(_surface, 0);
         Grid.SetRow(_surface, 0);

         _vScroll = new ScrollBar { Orientation = Orientation.Vertical, AllowAutoHide = false, Minimum = 0 };
         _hScroll = new ScrollBar { Orientation = Orientation.Horizontal, AllowAutoHide = false, Minimum = 0 };
         Grid.SetColumn(_vScroll, 1);
         Grid.SetRow(_vScroll, 0);
         Grid.SetColumn(_hScroll, 0);
         Grid.SetRow(_hScroll, 1);

         Children.Add(_surface);
         Children.Add(_vScroll);
         Children.Add(_hScroll);

         _vScroll.PropertyChanged += OnScrollBarPropertyChanged;
         _hScroll.PropertyChanged += OnScrollBarPropertyChanged;
         // Size changes of the surface, not of the whole grid, drive the resize, refit and scroll
         // bar updates.
         _surface.PropertyChanged += OnSurfacePropertyChanged;

         _surface.PointerPressed += OnPointerPressed;
         _surface.PointerMoved += OnPointerMoved;
         _surface.PointerReleased += OnPointerReleased;
      }

      protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
      {
         base.OnAttachedToVisualTree(e);
         if (_viewLayout != null)
         {
            // Before attachment there was no top level, so the scale is read again and the zoom
            // and scroll bars are refitted to the real size.
            _cachedRenderScale = TopLevel.GetTopLevel(this)?.RenderScaling ?? _cachedRenderScale;
            OnSurfaceBoundsChanged();
         }
      }

      public ViewLayout ViewLayout
      {
         get { return _viewLayout; }
         set
         {
            // Unhooks the old layout's events before the swap so it can no longer trigger redraws
            // of this canvas.
            if (_viewLayout == value)
               return;
            if (_viewLayout != null)
            {
               _viewLayout.ZoomChanged -= OnLayoutZoomChanged;
               _viewLayout.ViewChanged -= OnLayoutViewChanged;
               _viewLayout.ViewModeChanged -= OnLayoutViewModeChanged;
            }
            SetAndRaise(ViewLayoutProperty, ref _viewLayout, value);
            if (_viewLayout != null)
            {
               // The new layout is attached and subscribed, then fitted to the current zoom mode
               // and its scroll ranges set. Clearing the layout still redraws, which leaves only
               // the background.
               _viewLayout.AttachViewControl(this);
               _viewLayout.ZoomChanged += OnLayoutZoomChanged;
               _viewLayout.ViewChanged += OnLayoutViewChanged;
               _viewLayout.ViewModeChanged += OnLayoutViewModeChanged;
               ApplyZoom();
               UpdateScrollBars();
            }
            Redraw();
         }
      }

      ViewLayout IViewCanvas.ViewLayout
      {
         get { return _viewLayout; }
      }

      ViewLayout IViewControl.ViewLayout
      {
         get { return _viewLayout; }
         set { ViewLayout = value; }
      }

      public ZoomMode ZoomMode
      {
         get { return _zoomMode; }
         set
         {
            // Every set reapplies the zoom and raises ZoomModeChanged, even if the value is
            // unchanged. ZoomPercent is not handled by ApplyZoom, so switching to it keeps the
            // current zoom.
            _zoomMode = value;
            ApplyZoom();
            ZoomModeChanged?.Invoke(this, EventArgs.Empty);
         }
      }

      public double Zoom
      {
         // Reports 1.0 when no layout is attached.
         get { return _viewLayout?.Zoom ?? 1.0; }
      }

      public SKPoint ScrollPosition
      {
         get { return _scrollPosition; }
         set
         {
            // Clamped to each bar's range: with a horizontal maximum of 200 and a vertical maximum
            // of 80, (250, -10) becomes (200, 0).
            SKPoint clamped = Clamp(value);
            if (_scrollPosition == clamped)
               return;
            _scrollPosition = clamped;
            SyncScrollBarsToPosition();
            Redraw();
         }
      }

      public SKSize ClientSize
      {
         get
         {
            double ds = RenderScale;
            // Surface size in DIPs times the render scale, for example 800 by 600 at 1.5 gives
            // 1200 by 900 device pixels.
            return new SKSize((float)(_surface.Bounds.Width * ds), (float)(_surface.Bounds.Height * ds));
         }
      }

      public IViewControl ViewControl
      {
         get { return this; }
      }

      public int ScrollBarWidth
      {
         get
         {
            double w = _vScroll.Bounds.Width * RenderScale;
            // Before the bar has been laid out its width is 0, so a width of 16 DIPs in device
            // pixels is assumed.
            return w > 0 ? (int)w : (int)(16 * RenderScale);
         }
      }
      public void Refresh()
      {
         Redraw();
      }

      /// <summary>
      /// Asks for a new render pass; the surface then paints through a fresh ViewDrawOp.
      /// </summary>
      public void Redraw()
      {
         _surface.InvalidateVisual();
      }

      public void HideToolTip()
      {
      }

      public void ShowToolTip(string text, string title, int x, int y, bool tempTip)
      {
      }

      private void PaintDevice(SKCanvas canvas)
      {
         // The layout paints in device pixels, so the canvas is scaled down by the render scale to
         // map that drawing back onto DIP bounds.
         float ds = (float)RenderScale;
         // Layout and mouse coordinates are device pixels, but Avalonia controls are laid out in DIPs.
         // Scale layout/input DIPs up to device pixels for painting and scroll math.
         SKSize size = ClientSize;
         // Save and Restore bracket the scale and clip so they do not carry over to later drawing
         // on the leased canvas.
         canvas.Save();
         canvas.Scale(1f / ds);
         SKRect clip = SKRect.Create(0, 0, size.Width, size.Height);
         canvas.ClipRect(clip, SKClipOperation.Intersect);
         canvas.Clear(BackgroundColor);
         // Passes the background color to SymbolShape through a static property before any symbols
         // are painted.
         SymbolShape.BackColor = BackgroundColor;
         if (_viewLayout != null)
         {
            _viewLayout?.Paint(canvas, ds, ds, EditableElement);

            // The zoom box is painted last so it sits on top of the layout.
            _viewLayout?.PaintZoomBox(canvas);
         }

         canvas.Restore();
      }

      /// <summary>
      /// Only the fit modes and ActualSize set a zoom here. Any exception is logged and swallowed
      /// so the resize and layout-change paths keep going.
      /// </summary>
      private void ApplyZoom()
      {
         if (_viewLayout == null)
            return;
         try
         {
            switch (_zoomMode)
            {
               case ZoomMode.FitPage:
                  _viewLayout.ZoomToExtents();
                  break;
               case ZoomMode.FitWidth:
                  _viewLayout.ZoomToWidth();
                  break;
               case ZoomMode.ActualSize:
                  _viewLayout.Zoom = 1.0;
                  break;
            }
         }
         catch (Exception ex)
         {
            ErrorLog.Report(ex, "Applying view zoom mode");
         }
      }

      /// <summary>
      /// Fixes the zoom at <paramref name="zoom"/> and detaches the mode from the fit modes
      /// (which recompute the zoom on resize/paint) so the percent stays authoritative.
      /// </summary>
      public void ZoomToPercent(double zoom)
      {
         if (_viewLayout == null)
            return;
         // The mode is set first: its ApplyZoom does nothing for ZoomPercent, so the explicit zoom
         // that follows is not overwritten.
         ZoomMode = ZoomMode.ZoomPercent;
         _viewLayout.Zoom = zoom;
      }

      // --- Layout / scroll coordination -----------------------------------

      private void OnLayoutZoomChanged(object sender, EventArgs e)
      {
         // A new zoom changes the scrollable overflow, so the ranges are rebuilt before
         // repainting.
         UpdateScrollBars();
         Redraw();
      }

      private void OnLayoutViewChanged(object sender, EventArgs e)
      {
         Redraw();
      }

      private void OnLayoutViewModeChanged(object sender, ViewModeChangedArgs e)
      {
         Redraw();
      }

      private void OnSurfaceBoundsChanged()
      {
         if (_viewLayout == null)
            return;
         // Resize listeners are told first, then the fit modes recompute zoom for the new size and
         // the scroll ranges are rebuilt.
         Resize?.Invoke(this, EventArgs.Empty);
         ApplyZoom();
         UpdateScrollBars();
         Redraw();
      }

      // --- Scroll bars ----------------------------------------------------

      private void OnScrollBarPropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
      {
         // Only value changes count as scrolling; other scroll bar property changes are ignored.
         if (e.Property == RangeBase.ValueProperty)
            OnScrollBarChanged();
      }

      private void OnSurfacePropertyChanged(object sender, AvaloniaPropertyChangedEventArgs e)
      {
         if (e.Property == Visual.BoundsProperty)
            OnSurfaceBoundsChanged();
      }

      private void OnScrollBarChanged()
      {
         if (_syncingScroll || _viewLayout == null)
            return;
         // Taken straight from the bars, which already keep values inside their range, so Clamp is
         // not needed.
         _scrollPosition = new SKPoint((float)_hScroll.Value, (float)_vScroll.Value);
         Redraw();
      }

      /// <summary>
      /// When the zoomed view is larger than the client area, the scroll bars range over
      /// the overflow divided by the current zoom; otherwise the scroll bars are disabled.
      /// </summary>
      private void UpdateScrollBars()
      {
         if (_viewLayout == null)
         {
            _hScroll.Maximum = _vScroll.Maximum = 0;
            _hScroll.IsEnabled = _vScroll.IsEnabled = false;
            return;
         }
         SKSize client = ClientSize;
         double zoom = _viewLayout.Zoom;
         if (zoom <= 0)
            return;
         SKSize scaled = _viewLayout.AdjustedViewSize;
         Thickness margin = _viewLayout.ActualMargin;
         double scaledWidth = scaled.Width + margin.Left + margin.Right;
         double scaledHeight = scaled.Height + margin.Top + margin.Bottom;

         _syncingScroll = true;
         if (scaledWidth > client.Width)
         {
            double max = (scaledWidth - client.Width) / zoom;
            _hScroll.Maximum = max;
            _hScroll.ViewportSize = client.Width / zoom;
            _hScroll.LargeChange = client.Width / zoom;
            _hScroll.SmallChange = max / 20.0;
            _hScroll.IsEnabled = true;
            // Pulls the value back inside the new range when a zoom change has shrunk it.
            if (_hScroll.Value > max)
               _hScroll.Value = max;
         }
         else
         {
            _hScroll.Maximum = 0;
            _hScroll.Value = 0;
            _hScroll.IsEnabled = false;
         }
         if (scaledHeight > client.Height)
         {
            double max = (scaledHeight - client.Height) / zoom;
            _vScroll.Maximum = max;
            _vScroll.ViewportSize = client.Height / zoom;
            _vScroll.LargeChange = client.Height / zoom;
            _vScroll.SmallChange = max / 20.0;
            _vScroll.IsEnabled = true;
            if (_vScroll.Value > max)
               _vScroll.Value = max;
         }
         else
         {
            _vScroll.Maximum = 0;
            _vScroll.Value = 0;
            _vScroll.IsEnabled = false;
         }
         // Read back after the ranges change, because the bars may have clamped or reset their
         // values.
         _scrollPosition = new SKPoint((float)_hScroll.Value, (float)_vScroll.Value);
         _syncingScroll = false;
      }

      /// <summary>
      /// Guarded so writing the bar values does not loop back through OnScrollBarChanged.
      /// </summary>
      private void SyncScrollBarsToPosition()
      {
         _syncingScroll = true;
         _hScroll.Value = _scrollPosition.X;
         _vScroll.Value = _scrollPosition.Y;
         _syncingScroll = false;
      }

      private SKPoint Clamp(SKPoint p)
      {
         // A negative maximum counts as 0, which keeps the clamp range valid.
         float x = Math.Clamp(p.X, 0f, (float)Math.Max(0.0, _hScroll.Maximum));
         float y = Math.Clamp(p.Y, 0f, (float)Math.Max(0.0, _vScroll.Maximum));
         return new SKPoint(x, y);
      }

      // --- Mouse input ----------------------------------------------------

      /// <summary>
      /// Converts an Avalonia pointer position (relative to the canvas surface) to
      /// device pixels.
      /// </summary>
      private SKPoint DevicePoint(PointerEventArgs e)
      {
         // For example, (100, 50) DIPs at scale 1.5 becomes (150, 75).
         Point p = e.GetPosition(_surface);
         double ds = RenderScale;
         return new SKPoint((float)(p.X * ds), (float)(p.Y * ds));
      }

      private void OnPointerPressed(object sender, PointerPressedEventArgs e)
      {
         if (_viewLayout == null)
            return;
         var properties = e.GetCurrentPoint(_surface).Properties;
         // Only the left button starts selection or dragging.
         if (!properties.IsLeftButtonPressed)
            return;
         SKPoint p = DevicePoint(e);
         // A double-click on an assembly raises AssemblyOpenSelection and starts no press. A
         // double-click on empty space is treated as an ordinary press.
         if (e.ClickCount == 2)
         {
            var assembly = _viewLayout.GetAssemblyAtPoint(p);
            if (assembly != null)
            {
               AssemblyOpenSelection?.Invoke(this, new AssemblyOpenSelectionArgs(assembly));
               e.Handled = true;
               return;
            }
         }
         _leftPressed = true;
         _boxDragging = false;
         _pressPoint = _boxStart = _boxEnd = p;
         // Capturing the pointer keeps move and release events coming even when the pointer leaves
         // the surface during a drag.
         e.Pointer.Capture(_surface);
         e.Handled = true;
      }

      private void OnPointerMoved(object sender, PointerEventArgs e)
      {
         if (_leftPressed)
         {
            _boxEnd = DevicePoint(e);
            // A press becomes a drag only once the pointer moves more than DragThreshold on either
            // axis. Once started, the layout receives the box corners on every move.
            if (!_boxDragging
                && (Math.Abs(_boxEnd.X - _pressPoint.X) > DragThreshold
                    || Math.Abs(_boxEnd.Y - _pressPoint.Y) > DragThreshold))
            {
               _boxDragging = true;
            }
            if (_boxDragging)
            {
               UpdateSelectionBox();
               Redraw();
            }
            e.Handled = true;
         }
         else if (_viewLayout != null)
         {
            // Hovering updates the selectable item under the cursor.
            if (_viewLayout.SetSelectableAtPoint(DevicePoint(e)))
               Redraw();
         }
      }

      private void OnPointerReleased(object sender, PointerReleasedEventArgs e)
      {
         // A release without a matching left press on this surface is ignored.
         if (!_leftPressed || _viewLayout == null)
            return;
         _leftPressed = false;
         e.Pointer.Capture(null);
         SKPoint p = DevicePoint(e);
         if (_boxDragging)
         {
            _boxDragging = false;
            _boxEnd = p;
            // The box corners are reset in the layout before zooming, so the finished box is not
            // painted again.
            _viewLayout.SelectionBoxStart = SKPoint.Empty;
            _viewLayout.SelectionBoxEnd = SKPoint.Empty;
            ZoomToBox();
         }
         else if (_viewLayout.SetSelectedAtPoint(p))
         {
            Redraw();
         }
         e.Handled = true;
      }

      private void UpdateSelectionBox()
      {
         if (_viewLayout == null)
            return;
         _viewLayout.SelectionBoxStart = _boxStart;
         _viewLayout.SelectionBoxEnd = _boxEnd;
      }

      /// <summary>
      /// Zooms and pans so the dragged rectangle fills the view: convert the screen
      /// rectangle to layout space, compute the zoom that fits it with a small margin,
      /// then scroll there.
      /// </summary>
      private void ZoomToBox()
      {
         if (_viewLayout == null)
            return;
         double selWidth = Math.Abs(_boxEnd.X - _boxStart.X);
         double selHeight = Math.Abs(_boxEnd.Y - _boxStart.Y);
         // A box under the threshold on either side does not zoom; it only repaints to clear the
         // box.
         if (selWidth < DragThreshold || selHeight < DragThreshold)
         {
            Redraw();
            return;
         }
         SKSize client = ClientSize;
         double zoom = _viewLayout.Zoom;
         Thickness margin = _viewLayout.ActualMargin;
         double startX = Math.Min(_boxStart.X, _boxEnd.X);
         double startY = Math.Min(_boxStart.Y, _boxEnd.Y);

         // Layout-space position of the box's top-left, before the zoom change.
         double contentLeft = (startX - margin.Left) / zoom + _scrollPosition.X;
         double contentTop = (startY - margin.Top) / zoom + _scrollPosition.Y;

         double zoomFactor = Math.Min(client.Width / selWidth, client.Height / selHeight) * 0.98;
         double newZoom = zoom * zoomFactor;

         // ZoomPercent is set first so no fit mode recomputes the zoom and overrides the new
         // value.
         ZoomMode = ZoomMode.ZoomPercent;
         _viewLayout.Zoom = newZoom;
         // Setting the zoom fires ZoomChanged -> UpdateScrollBars, whose clamping would
         // undo this pan before it is applied. Pan after the zoom has finished so the
         // scroll is based on the new zoom and isn't subsequently clamped.
         ScrollPosition = new SKPoint((float)contentLeft, (float)contentTop);
      }
   }
}
