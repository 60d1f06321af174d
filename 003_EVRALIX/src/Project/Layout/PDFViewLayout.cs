/*
 * Renders the pages of a PDF into SkiaSharp images through PDFtoImage, caches one image per page,
 * and adds paging and per-page rotation to the image view it extends. CheckPDFFileStatus reads the
 * file bytes once and takes the page count from them. GetImageByType and AddAllImages then render
 * any uncached page at OptimalResolution and draw a gray border on it. Changing CurrentPage loads
 * that page and may switch view details, while changing OptimalResolution discards every cached
 * page and reloads. Zoom changes restart a 200 ms timer whose tick may re-render at a DPI scaled
 * by the zoom, then offsets zoom and scroll so the view keeps its size and place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Avalonia.Threading;
using EVRALIX.Project.Views;
using PDFtoImage;
using SkiaSharp;

namespace EVRALIX.Project.Layout
{
  public class PDFViewLayout : ImageViewLayout, IMultipage
  {
    /// <summary>
    /// Lower and upper bounds that AdjustResolutionToDisplay clamps a new render DPI to.
    /// </summary>
    private const int MinRenderDpi = 24;
    private const int MaxRenderDpi = 600;
    private const double RerenderLow = 0.67;   // Re-render when effective DPI drops below this fraction of optimal.
    private const double RerenderHigh = 1.5;   // Re-render when effective DPI exceeds this fraction of optimal.
    /// <summary>
    /// Debounces zoom changes; created in InitializePDFView and stopped, unhooked and nulled in
    /// Dispose.
    /// </summary>
    private DispatcherTimer _resolutionTimer;
    private bool _adjustingResolution; // prevents re-entrant calls driven by our own scale change.

    public event EventHandler? CurrentPageChanged;
    protected void OnCurrentPageChanged(EventArgs e)
    {
      CurrentPageChanged?.Invoke(this, e);
    }
    public event EventHandler? ResolutionChanged;
    protected void OnResolutionChanged(EventArgs e)
    {
      ResolutionChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Indexed by 1-based page number; index 0 is padding, so with 3 pages the list holds 4 entries
    /// and pages 1 to 3 use indices 1 to 3.
    /// </summary>
    private readonly List<Rotation> Rotations = new List<Rotation>();
    /// <summary>
    /// 1-based; the cached image for this page lives in Pages[currentPage - 1].
    /// </summary>
    private int currentPage = 1;

    /// <summary>
    /// Set by CheckPDFFileStatus from the PDF bytes and used to size Pages; separate from
    /// PageCount, which comes from ImageView.
    /// </summary>
    private int pdfPageCount;
    public int CurrentPage
    {
      get => (this.currentPage);
      set
      {
        // No range check here; NextPage, PreviousPage and GotoPage keep the value within
        // 1..PageCount.
        if (this.currentPage != value)
        {
          this.currentPage = value;
          // When the overlay shows another page, take the diagnostic view with the same View and
          // the new page and clear the selection; if none matches, _view is left as it was.
          if (_view?.Overlay != null && _view.Overlay.Page != currentPage)
            if (Diagnostic != null)
              foreach (var details in Diagnostic.AllViews)
                if (details.View == View?.View && details.Page == currentPage)
                {
                  _view = details;
                  Selectable = null;
                  Selected = null;
                  break;
                }

          // The change event is raised only after the new page has been loaded.
          LoadImage();
          OnCurrentPageChanged(EventArgs.Empty);
        }
      }
    }
    public override SKImage Image
    {
      get
      {
        // Loads lazily on the first read after the image was cleared.
        if (_image == null)
          LoadImage();
        return base._image;
      }
      set
      {
        if (_image != value)
        {
          _image = value;
          if (_scaledImage != null)
          {
            // The scaled copy was made from the old image, so it is dropped; any error from
            // Dispose is ignored.
            try { _scaledImage.Dispose(); _scaledImage = null; } catch (Exception) { }
          }
          OnViewChanged(EventArgs.Empty);
        }
      }
    }
    private int _optimalResolution = 150;
    public int OptimalResolution
    {
      get => _optimalResolution;
      set
      {
        if (_optimalResolution == value)
          return;
        _optimalResolution = value;
        // Every cached page was rendered at the old DPI, so all are disposed and nulled; the array
        // keeps its length, so GetImageByType reuses it.
        if (Pages != null)
          for (int i = 0; i < Pages.Length; i++)
            if (Pages[i] != null)
            {
              Pages[i]!.Dispose();
              Pages[i] = null;
            }
        this.LoadImage();
        OnResolutionChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// Bounds paging; 0 when there is no ImageView, which makes the page navigation methods do
    /// nothing.
    /// </summary>
    public int PageCount => ImageView?.PageCount ?? 0;

    public PDFViewLayout(ProjectData design, EVRALIX.Workbench.WorkbenchDiagnostic diagnostic, EVRALIX.Workbench.Session.WorkbenchSession session, EVRALIX.Project.Views.ViewDetails viewDetails, IViewCanvas viewControl, EVRALIX.Project.Design.DesignViewMode viewMode)
      : base(design, diagnostic, session, viewDetails, viewControl, viewMode)
    {
      // Set before InitializePDFView so the first image load uses the page from the view details.
      this.currentPage = viewDetails.Page;
      this.InitializePDFView();
    }

    public PDFViewLayout(ProjectData design, EVRALIX.Workbench.WorkbenchDiagnostic diagnostic, EVRALIX.Workbench.Session.WorkbenchSession session, EVRALIX.Project.Views.ViewDetails viewDetails, SKSize clientSize, EVRALIX.Project.Design.DesignViewMode viewMode)
      : base(design, diagnostic, session, viewDetails, clientSize, viewMode)
    {
      this.currentPage = viewDetails.Page;
      this.InitializePDFView();
    }

    /// <summary>
    /// Empty, so image view setup runs only when InitializePDFView calls the base version
    /// explicitly, after the rotation list exists.
    /// </summary>
    protected override void InitializeImageView()
    {
      // Don't call the base initialize method
    }

    private void InitializePDFView()
    {
      // One extra slot for the unused index 0; each entry starts at the enum's zero value.
      Rotations.Capacity = this.PageCount + 1;
      Rotations.Add(0);
      for (int i = 1; i <= this.PageCount; i++)
        Rotations.Add(0);

      // Invalidate cached pages; OptimalResolution was likely set before the page count was known.
      if (Pages != null)
        for (int i = 0; i < Pages.Length; i++)
          if (Pages[i] != null)
          {
            Pages[i]!.Dispose();
            Pages[i] = null;
          }

      base.InitializeImageView();

      // The handler ignores events while _resolutionTimer is null, so zoom changes made before the
      // next line are skipped.
      this.ZoomChanged += this.OnZoomChangedForResolution;
      this._resolutionTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
      this._resolutionTimer.Tick += this.OnResolutionTimerTick;
    }


    // See: OnResolutionTimerTick
    private void OnZoomChangedForResolution(object? sender, EventArgs e)
    {
      if (this._adjustingResolution || this._resolutionTimer == null)
        return;
      // Stopping and restarting resets the 200 ms interval, so a burst of zoom changes gives one
      // tick, 200 ms after the last change.
      this._resolutionTimer.Stop();
      this._resolutionTimer.Start();
    }

    private void OnResolutionTimerTick(object? sender, EventArgs e)
    {
      // Stopped first so each burst re-renders only once.
      this._resolutionTimer?.Stop();
      this.AdjustResolutionToDisplay();
    }

    private void AdjustResolutionToDisplay()
    {
      if (this._adjustingResolution || this.IsDisposed)
        return;

      double zoom = this.Zoom;
      if (zoom <= 0)
        return;
      // Zoom within 0.67..1.5 inclusive keeps the current render.
      if (zoom >= RerenderLow && zoom <= RerenderHigh)
        return;

      int oldDpi = this.OptimalResolution;
      // Example: at 150 DPI a zoom of 2.0 gives 300; a zoom of 5.0 gives 750, clamped to 600; a
      // zoom of 0.1 gives 15, clamped to 24.
      int newDpi = Math.Clamp((int)Math.Round(oldDpi * zoom), MinRenderDpi, MaxRenderDpi);
      // Equal when the clamp leaves the DPI unchanged, for example at 600 while zooming in
      // further.
      if (newDpi == oldDpi)
        return;

      // Makes OnZoomChangedForResolution ignore the ZoomChanged raised by setting Zoom below, so
      // the timer is not restarted.
      this._adjustingResolution = true;
      try
      {
        // Keep the document point currently under the viewport center anchored
        // across the resolution swap so the user doesn't lose their place.
        SKPoint pos = this.ScrollPosition;
        double ratio = (double)newDpi / oldDpi;
        // The setter disposes all pages and reloads the current one at the new DPI.
        this.OptimalResolution = newDpi;
        // Offsets the sharper bitmap. With 150 to 300 DPI, zoom 2.0 becomes 1.0, and scroll is
        // doubled to match the doubled pixel size.
        this.Zoom = zoom * oldDpi / newDpi;
        this.ScrollPosition = new SKPoint((float)(pos.X * ratio), (float)(pos.Y * ratio));
      }
      finally
      {
        // Reset in finally so a throwing setter doesn't leave resolution changes blocked for good.
        this._adjustingResolution = false;
      }
    }

    // Memory Leak Management
    // -------------------------
    public bool IsDisposed { get; protected set; }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      this.IsDisposed = true;
      if (disposing)
      {
        // Unhooked so no later zoom change or tick reaches a disposed layout;
        // AdjustResolutionToDisplay also checks IsDisposed.
        this.ZoomChanged -= this.OnZoomChangedForResolution;
        if (this._resolutionTimer != null)
        {
          this._resolutionTimer.Stop();
          this._resolutionTimer.Tick -= this.OnResolutionTimerTick;
          this._resolutionTimer = null;
        }
        if (this.Pages != null)
          foreach (var item in this.Pages)
            item?.Dispose();
        if (this.PdfData != null)
          this.PdfData = null;
        this.Pages = null;
      }
    }

    /// <summary>
    /// One slot per PDF page, indexed by page - 1; null until that page has been rendered.
    /// </summary>
    public SKImage[]? Pages { get; private set; }
    /// <summary>
    /// Once set, CheckPDFFileStatus returns true without reading the file again, even for another
    /// filename.
    /// </summary>
    public byte[]? PdfData { get; set; }

    protected override SKImage? GetImageByType(string filename)
    {
      if (IsDisposed)
        return null;

      imageStream?.Dispose();
      imageStream = null;
      SKImage? image = null;

      // On the first call this loads the bytes and the page count; exceptions from it are not
      // caught here.
      if (CheckPDFFileStatus(filename) == false)
        return null;

      try
      {
        // Reallocated when the page count differs from the array, disposing the old images first.
        if (Pages == null || Pages.Length != this.pdfPageCount)
        {
          if (Pages != null)
            foreach (var item in Pages)
              item?.Dispose();

          Pages = new SKImage[pdfPageCount];
        }

        // Goes through the Image setter even when the slot is null, which drops the scaled image
        // and raises ViewChanged.
        this.Image = image = Pages[currentPage - 1];
        if (image == null)
        {
          image = RenderPdfPage(currentPage - 1, this.OptimalResolution);
          if (image == null)
            return image;

          // Force a border on the image
          using (var surface = SKSurface.Create(new SKImageInfo(image.Width, image.Height)))
          {
            var canvas = surface.Canvas;
            canvas.DrawImage(image, 0, 0);

            using (SKPaint borderPaint = new SKPaint())
            {
              borderPaint.Style = SKPaintStyle.Stroke;
              borderPaint.Color = SKColors.Gray;
              borderPaint.StrokeWidth = 1;

              // Drawn to Width - 1 and Height - 1 so the right and bottom lines stay on the
              // surface.
              canvas.DrawRect(0, 0, image.Width - 1, image.Height - 1, borderPaint);

              // The raw render is replaced by the bordered snapshot, which is cached; any
              // exception above is swallowed and whatever image holds is returned.
              image.Dispose();
              image = surface.Snapshot();
              Pages[currentPage - 1] = image;
            }
          }
        }
      }
      catch (Exception)
      {
      }

      return image;
    }

    private SKImage? RenderPdfPage(int pageIndex, int dpi)
    {
      if (PdfData == null)
        return null;

      try
      {
        // Renders at the given DPI, unrotated and with full anti-aliasing; the per-page Rotations
        // are not applied here.
        var options = new RenderOptions(dpi, null, null, true, false, false, PdfRotation.Rotate0, PdfAntiAliasing.All, null, null, false, false, false);

        using var bitmap = Conversion.ToImage(PdfData, pageIndex, null, options);
        return SKImage.FromBitmap(bitmap);
      }
      catch (Exception)
      {
      }
      // Null when no bytes are loaded or rendering throws.
      return null;
    }

    internal void AddAllImages(object? filename)
    {
      if (IsDisposed)
        return;

      if (filename is not string file)
        return;

      if (CheckPDFFileStatus(file) == false)
        return;


      if (this.PdfData == null)
        return;

      try
      {
        // Pages are 1-based here; the size check below runs again on every pass.
        for (int i = 1; i <= this.pdfPageCount; i++)
        {
          try
          {
            if (this.Pages == null)
              this.Pages = new SKImage[this.pdfPageCount];
            else if (this.Pages.Length != this.pdfPageCount)
            {
              for (int j = 0; j < this.Pages.Length; j++)
                if (this.Pages[j] != null)
                {
                  this.Pages[j]!.Dispose();
                  this.Pages[j] = null;
                }
              this.Pages = new SKImage[this.pdfPageCount];
            }

            // Writes base._image directly rather than through Image, so rendering each page raises
            // no ViewChanged.
            base._image = this.Pages[i - 1];
            if (base._image == null)
            {
              base._image = RenderPdfPage(i - 1, this.OptimalResolution);

              if (base._image != null)
                using (SKSurface surface = SKSurface.Create(new SKImageInfo(base._image.Width, base._image.Height)))
                {
                  var canvas = surface.Canvas;
                  canvas.DrawImage(base._image, 0, 0);

                  using (SKPaint borderPaint = new SKPaint
                  {
                    Style = SKPaintStyle.Stroke,
                    Color = SKColors.Gray,
                    StrokeWidth = 1
                  })
                  {
                    canvas.DrawRect(0, 0, base._image.Width - 1, base._image.Height - 1, borderPaint);

                    base._image.Dispose();
                    base._image = surface.Snapshot();
                  }

                  if (this.Pages == null && this.PdfData != null)
                    this.Pages = new SKImage[this.pdfPageCount];

                  if (this.Pages != null)
                    this.Pages[i - 1] = base._image;
                }
            }
          }
          catch (Exception)
          {
            // A page that fails is skipped and the rest still render.
            continue;
          }
        }

        // The loop leaves the last rendered page as the current image, so the shown page is restored.
        if (this.Pages != null)
          this.Image = this.Pages[currentPage - 1];
      }
      catch (Exception)
      {
      }
      return;
    }

    /// <summary>
    /// False only when the file is missing; otherwise true, loading bytes and page count on the
    /// first call only.
    /// </summary>
    public bool CheckPDFFileStatus(string? filename)
    {
      if (!File.Exists(filename))
        return false;

      if (PdfData != null)
        return true;

      PdfData = File.ReadAllBytes(filename);
      pdfPageCount = Conversion.GetPageCount(PdfData);
      return true;
    }

  
    public override Rotation Rotation
    {
      get
      {
        // Valid for pages 1..Count - 1; other pages read as Rotation.None, and setting them is
        // ignored.
        if (this.currentPage > 0 && this.currentPage < this.Rotations.Count)
          return this.Rotations[this.currentPage];
        return Rotation.None;
      }
      set
      {
        if (this.currentPage > 0 && this.currentPage < this.Rotations.Count)
          this.Rotations[this.currentPage] = value;
      }
    }

    public void NextPage()
    {
      // Goes through the CurrentPage setter, so the page loads and the change event fires.
      if (this.currentPage < this.PageCount)
        this.CurrentPage++;
    }
    public void PreviousPage()
    {
      if (currentPage > 1)
        this.CurrentPage--;
    }

    /// <summary>
    /// Returns false and leaves the page unchanged outside 1..PageCount.
    /// </summary>
    public bool GotoPage(int page)
    {
      if (page >= 1 && this.PageCount >= page)
      {
        this.CurrentPage = page;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Sets the ViewDetails.  If the PDF page count goes beyond the views defined in the
    /// design file and additional pages are selected within Workbench, the view details
    /// will start to loose it's way.
    /// </summary>
    /// <param name="viewDetails">The new ViewDetails instance</param>
    public void SetViewDetails(ViewDetails viewDetails)
    {
      // Replaced only when the new details have the same View, for example the same view on
      // another page.
      if (viewDetails != null && this._view != null)
        if (viewDetails.View == this._view.View)
          this._view = viewDetails;
    }

    /// <summary>
    /// Pixel size of the current page bitmap, which grows with OptimalResolution; SKSize.Empty when
    /// no image is loaded.
    /// </summary>
    public override SKSize ScaledViewSize(ProjectData design, string filename)
    {
      if (base._image != null)
        return new SKSize(base._image.Width, base._image.Height);
      return SKSize.Empty;
    }
  }
}
