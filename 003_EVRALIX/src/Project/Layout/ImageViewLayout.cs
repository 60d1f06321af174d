/*
 * Loads a picture or PDF page for a project view, draws the visible part of it onto a Skia canvas,
 * then paints the overlay's associations and selection highlights on top. The constructors hook
 * the view's change event and load the image. LoadImage reads the bytes through GetImageByType,
 * decodes them and turns the pixels to match the stored Rotation. Paint maps zoom, scroll position
 * and margins to a source rectangle in the image and a destination rectangle on the control. The
 * rotate methods, the grayscale flag and Dispose all work on the shared _image, _scaledImage,
 * imageStream and Usages state.
 */
using EVRALIX.Draw;
using EVRALIX.Project.Design;
using EVRALIX.Project.Design.ports;
using EVRALIX.Project.Media;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.Views;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Session;
using SkiaSharp;
using PDFtoImage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace EVRALIX.Project.Layout
{
    /// <summary>
    /// Rotation is applied by replacing the held image with a turned copy, not by transforming the
    /// canvas at draw time, so image size and hit testing always follow the current orientation.
    /// </summary>
    public class ImageViewLayout : ViewLayout, IRotatable
    {
        /// <summary>
        /// One client is shared by every instance and is only used to fetch images whose file name
        /// is an absolute http or https URL.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();

        #region Properties
        /// <summary>
        /// Static, so every Paint call overwrites these for all instances; they hold the ratios of
        /// whichever layout painted last.
        /// </summary>
        public static float XRatio { get; set; } = 1.0F;
        public static float YRatio { get; set; } = 1.0F;

        /// <summary>
        /// Alpha value for the fill colour, half opacity by default; the setter casts it to byte,
        /// so only the low 8 bits count (300 becomes 44).
        /// </summary>
        protected int _transparency = 127;

        /// <summary>
        /// Keeps its own alpha until Transparency or FillColor is set, because only those setters
        /// replace the alpha with _transparency.
        /// </summary>
        protected SKColor _fillColor = Colors.DodgerBlue.ToSKColor();

        /// <summary>
        /// A row-major 4x5 Skia colour matrix: each of the red, green and blue rows uses the same
        /// luminance weights, and the alpha row passes alpha through. The weights add up to 1.0, so
        /// white stays white and black stays black.
        /// </summary>
        private readonly float[] GrayScaleColorMatrix = new float[]
        {
            0.2126f, 0.7152f, 0.0722f, 0f, 0f,
            0.2126f, 0.7152f, 0.0722f, 0f, 0f,
            0.2126f, 0.7152f, 0.0722f, 0f, 0f,
            0f, 0f, 0f, 1f, 0f
        };

        /// <summary>
        /// The decoded image, already turned to match Rotation; this layout owns it and disposes it
        /// whenever it is replaced.
        /// </summary>
        protected SKImage _image;
        /// <summary>
        /// Cached grayscale copy of _image, rebuilt by Paint and dropped whenever _image is rotated
        /// or released.
        /// </summary>
        protected SKImage _scaledImage;
        /// <summary>
        /// These hold the source and destination rectangles passed to the latest DrawImage call in
        /// Paint.
        /// </summary>
        private SKRect lastSource = SKRect.Empty;
        private SKRect lastDestination = SKRect.Empty;

        /// <summary>
        /// Eight raster and metafile MIME types map to Image, pdf to PDF and html to html; any
        /// other type, or no ImageView at all, gives Unspecified.
        /// </summary>
        public override ProjectViewType ViewType
        {
            get
            {
                if (ImageView == null)
                {
                    return ProjectViewType.Unspecified;
                }

                switch (ImageView.MimeType)
                {
                    case MimeType.bmp:
                    case MimeType.exif:
                    case MimeType.gif:
                    case MimeType.jpg:
                    case MimeType.png:
                    case MimeType.tiff:
                    case MimeType.emf:
                    case MimeType.wmf:
                        return ProjectViewType.Image;

                    case MimeType.pdf:
                        return ProjectViewType.PDF;

                    case MimeType.html:
                        return ProjectViewType.html;

                    default:
                        return ProjectViewType.Unspecified;
                }
            }
        }

        public int Transparency
        {
            get { return _transparency; }
            // Rebuilds the fill colour with the same RGB and the new alpha, so transparency
            // changes apply at once.
            set
            {
                _transparency = value;
                _fillColor = new SKColor
                    (_fillColor.Red,
                    _fillColor.Green,
                    _fillColor.Blue, (byte)_transparency);
            }
        }

        public SKColor FillColor
        {
            get { return _fillColor; }
            // Any alpha in the incoming colour is dropped and replaced with _transparency; with
            // the default 127, assigning opaque red gives (255, 0, 0, 127).
            set
            {
                _fillColor = new SKColor(value.Red, value.Green, value.Blue, (byte)_transparency);
            }
        }

        protected bool _drawOutline;
        public bool DrawOutline
        {
            get
            {
                return _drawOutline;
            }
            set
            {
                _drawOutline = value;
            }
        }

        /// <summary>
        /// Reading loads on demand when nothing is held; LoadImage assigns back through this
        /// setter, so a load that fails leaves null and is tried again on the next read.
        /// </summary>
        public virtual SKImage Image
        {
            get
            {
                if (_image == null)
                {
                    LoadImage();
                }
                return _image;
            }

            set
            {
                // Only a new reference replaces the old image: both the old image and its
                // grayscale copy are disposed before the new one is stored and ViewChanged is
                // raised.
                if (_image != value)
                {
                    DisposeImage();
                    _image = value;
                    OnViewChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// With an overlay, the scale maps overlay units to zoomed image pixels: an image 2000
        /// wide, an overlay XScale of 1000 and zoom 0.5 give an x scale of 1.0.
        /// </summary>
        public override Scale Scale
        {
            get
            {
                Overlay overlay = _view?.Overlay;
                if (overlay != null)
                {
                    Scale overlayScale = overlay.OverlayScale;
                    SKSize logicalSize = ViewSize;
                    float xScale = Convert.ToSingle(logicalSize.Width / overlayScale.XScale * _zoom);
                    float yScale = Convert.ToSingle(logicalSize.Height / overlayScale.YScale * _zoom);
                    return new Scale(xScale, yScale);
                }
                return base.Scale;
            }
        }

        protected bool _isGrayscale;
        /// <summary>
        /// Remembers whether the previous paint was grayscale, so Paint knows if the cached
        /// _scaledImage is the grayscale copy.
        /// </summary>
        private bool lastGrayScale;
        public bool IsGrayscale
        {
            get
            {
                return _isGrayscale;
            }
            // Raises ViewChanged on every assignment, even when the value does not change.
            set
            {
                _isGrayscale = value;
                OnViewChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Null when no ViewDetails is attached or when its View is not an ImageView; the setter
        /// does nothing without a ViewDetails.
        /// </summary>
        protected ImageView ImageView
        {
            get
            {
                if (_view != null)
                {
                    return _view.View as ImageView;
                }
                return null;
            }

            set
            {
                if (_view != null)
                {
                    _view.View = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// _view has to be set before InitializeImageView runs, because the ImageView property
        /// reads it.
        /// </summary>
        public ImageViewLayout(ProjectData design,
            WorkbenchDiagnostic diagnostic,
            WorkbenchSession session,
            ViewDetails view,
            IViewCanvas viewControl,
            DesignViewMode viewMode) : base(design, diagnostic, session, viewControl, viewMode)
        {
            _view = view;
            this.InitializeImageView();
        }

        /// <summary>
        /// Forwards any change in the underlying view as this layout's own ViewChanged, so a single
        /// event drives repainting.
        /// </summary>
        private void ImageView_ViewChanged(object sender, EventArgs e)
        {
            OnViewChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Same setup as the canvas-control constructor, but sized from a given client size
        /// instead.
        /// </summary>
        public ImageViewLayout(ProjectData design,
            WorkbenchDiagnostic diagnostic,
            WorkbenchSession session,
            ViewDetails view,
            SKSize clientSize,
            DesignViewMode viewMode) : base(design, diagnostic, session, clientSize, viewMode)
        {
            _view = view;
            this.InitializeImageView();
        }
        /// <summary>
        /// Virtual so derived layouts can change setup; it subscribes to view changes before
        /// loading, so later edits to the view reach this layout.
        /// </summary>
        protected virtual void InitializeImageView()
        {
            this.ImageView = _view?.View as ImageView;
            if (this.ImageView != null)
            {
                this.ImageView.ViewChanged += ImageView_ViewChanged;
            }
            this.LoadImage();
        }

        /// <summary>
        /// Unsubscribing stops the view's event from keeping this layout reachable; the image,
        /// grayscale copy, encoded byte stream and usage list are released afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (this.ImageView != null)
                {
                    this.ImageView.ViewChanged -= ImageView_ViewChanged;
                }
                this.DisposeImage();
                imageStream?.Dispose();
                imageStream = null;
                Usages.Clear();
            }
        }

        /// <summary>
        /// Exceptions from Dispose are swallowed; each field is set to null only after its Dispose
        /// call returns.
        /// </summary>
        private void DisposeImage()
        {
            if (_image != null)
            {
                try
                {
                    _image.Dispose();
                    _image = null;
                }
                catch
                {
                }
            }
            if (_scaledImage != null)
            {
                try
                {
                    _scaledImage.Dispose();
                    _scaledImage = null;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Loading goes through the Image setter, so the previous image is disposed and ViewChanged
        /// is raised. The fresh image is then turned to match the stored Rotation, because the file
        /// on disk is never rotated. If RotateImage returns null, the unrotated image is kept.
        /// </summary>
        protected void LoadImage()
        {
            Image = ImageView != null ? GetImageByType(ImageView.ResolvedFilename) : null;
            if (_image != null)
            {
                switch (this.Rotation)
                {
                    case Rotation.None:
                        // Do nothing.
                        break;
                    case Rotation.Rotated90:
                        {
                            // The turned copy is written straight to _image, bypassing the setter,
                            // so no second ViewChanged is raised for the rotation.
                            var newImage = RotateImage(_image, 90);
                            if (newImage != null)
                            {
                                try
                                {
                                    _image.Dispose();
                                }
                                catch
                                {
                                }
                                _image = newImage;
                            }
                        }
                        break;

                    case Rotation.Rotated180:
                        {
                            var newImage = RotateImage(_image, 180);
                            if (newImage != null)
                            {
                                try
                                {
                                    _image.Dispose();
                                }
                                catch
                                {
                                }
                                _image = newImage;
                            }
                        }
                        break;

                    case Rotation.Rotated270:
                        {
                            var newImage = RotateImage(_image, 270);
                            if (newImage != null)
                            {
                                try
                                {
                                    _image.Dispose();
                                }
                                catch
                                {
                                }
                                _image = newImage;
                            }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Holds an in-memory copy of the encoded bytes for the lifetime of the loaded image; it is
        /// replaced on each load and released in Dispose.
        /// </summary>
        protected Stream imageStream;
        /// <summary>
        /// A local file is tried first, then an absolute http or https URL; any other string, or
        /// any failure while opening, reading or decoding, returns null. For example, a missing
        /// path such as "pics/a.png" is not an absolute URL, so it yields null without a network
        /// request.
        /// </summary>
        protected virtual SKImage GetImageByType(string filename)
        {
            // Dispose previous stream if any
            imageStream?.Dispose();
            imageStream = null;

            Stream stream = null;

            try
            {
                // Try to open as local file
                if (File.Exists(filename))
                {
                    // Opened read-only with FileShare.Read, so other readers of the same file are
                    // not locked out.
                    try
                    {
                        stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Try as URL if not local file
                    if (Uri.TryCreate(filename, UriKind.Absolute, out Uri uri) &&
                        (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    {
                        try
                        {
                            // Blocks the calling thread until the response stream is available.
                            stream = httpClient.GetStreamAsync(uri).GetAwaiter().GetResult();
                        }
                        catch
                        {
                            // HTTP failed, leave stream null
                        }
                    }
                }
            }
            catch
            {
            }

            SKImage result = null;

            if (stream != null)
            {
                try
                {
                    // The whole source is first copied into memory, so decoding works on a
                    // complete, seekable buffer whatever kind of stream the file or network gave.
                    using (var memStream = new MemoryStream())
                    {
                        stream.CopyTo(memStream);
                        memStream.Position = 0;
                        imageStream = new MemoryStream(memStream.ToArray());
                        result = SKImage.FromEncodedData(imageStream);
                    }
                }
                catch
                {
                    // On any failure during copying or decoding, the partial byte copy is released
                    // and the method returns null.
                    if (imageStream != null)
                    {
                        try { imageStream.Dispose(); } catch { }
                        imageStream = null;
                    }
                    // Leave result null
                }
                finally
                {
                    // The source stream is always closed, so only the in-memory copy survives the
                    // load.
                    try { stream.Close(); } catch { }
                    try { stream.Dispose(); } catch { }
                }
            }

            return result;
        }

        /// <summary>
        /// Stores the ratios, clears the background and stops early when there is no control or its
        /// client size is empty. For PDF layouts it first picks or renders the current page. It
        /// then draws the visible image part, the overlay and the selection highlights, and
        /// swallows any exception from the drawing phase.
        /// </summary>
        public override void Paint(SKCanvas canvas, float xratio, float yratio, EVRALIX.Project.Viewers.IEditingControl editingControl = null)
        {
            XRatio = xratio;
            YRatio = yratio;
            PortAppearance.DpiRatio = xratio;

            canvas.Clear(this.BackgroundColor);

            // Page numbers are 1-based; non-PDF layouts keep 1, which only matters for the PDF
            // overlay check later.
            int pageNumber = 1;

            if (this.ViewControl == null || this.ViewControl.ClientSize == SKSize.Empty)
            {
                return;
            }

            if (this is PDFViewLayout pdfLayout)
            {
                // A page number outside 1..Pages.Length, or no page cache, stops painting after
                // the background has been cleared.
                pageNumber = pdfLayout.CurrentPage;

                // Defensive checks for Pages array
                if (pdfLayout.Pages == null || pageNumber < 1 || pageNumber > pdfLayout.Pages.Length)
                {
                    // Invalid page index; cannot render this page
                    return;
                }

                // Each PDF page is cached in Pages. PDFViewLayout's Image setter disposes only
                // _scaledImage, so the page it replaces stays in the cache.
                this.Image = pdfLayout.Pages[pdfLayout.CurrentPage - 1];
                // On a cache miss, the page is rendered from the loaded PDF data, but only if the
                // resolved file still exists on disk.
                if (this.Image == null)
                {
                    if (View?.View is ProjectView projectView)
                    {
                        // Resolve file path and check file exists
                        string resolvedFile = pdfLayout.View?.ResolveFilename != null
                            ? pdfLayout.View.ResolveFilename(projectView.ViewFilename)
                            : projectView.ViewFilename;

                        if (File.Exists(resolvedFile))
                        {
                            // Check PDF data loaded and valid
                            pdfLayout.CheckPDFFileStatus(resolvedFile);

                            if (pdfLayout.PdfData != null)
                            {
                                try
                                {
                                    // Renders at the layout's OptimalResolution with no extra
                                    // rotation and full anti-aliasing; rendering errors leave the
                                    // page blank for this paint.
                                    var options = new PDFtoImage.RenderOptions(
                                        pdfLayout.OptimalResolution,
                                        null,
                                        null,
                                         true, false, false,
                                        PdfRotation.Rotate0,
                                        PdfAntiAliasing.All);

                                    if (pdfLayout.PdfData != null)
                                    {
                                        // Conversion.ToImage takes a zero-based page index, so
                                        // page 1 is index 0; the intermediate bitmap is disposed
                                        // once the SKImage has been made from it.
                                        using (SKBitmap pdfBitmap = Conversion.ToImage(pdfLayout.PdfData, page: pageNumber - 1, options: options))
                                        {
                                            SKImage pdfImage = SKImage.FromBitmap(pdfBitmap);
                                            this.Image = pdfImage;
                                            // The rendered page is kept in the cache slot, so
                                            // later paints of the same page reuse it without
                                            // rendering again.
                                            pdfLayout.Pages[pdfLayout.CurrentPage - 1]?.Dispose();
                                            pdfLayout.Pages[pdfLayout.CurrentPage - 1] = pdfImage;
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // Ignore rendering errors
                                }
                            }
                        }
                    }
                }
            }

            if (this.Image == null)
            {
                // No image to render
                return;
            }

            try
            {
                // The image origin on screen is the left margin minus the zoomed scroll offset,
                // clamped at 0. For example, zoom 2, scroll x 100 and margin 20 give 20 - 200 =
                // -180, clamped to 0; with TopLeft.X 0, scrollX = 100 - (0 - 0) / 2 = 100 image
                // pixels.
                double scale = this.Zoom;
                SKPoint origin = this.ScrollPosition;
                SKSize logicalSize = this.AdjustedViewSize;
                SKSize clientSize = this.ViewControl.ClientSize;
                SKPoint offset = this.TopLeft;

                // Compute offsets for scaling logic
                double offsetX = (origin.X * scale);
                float originX = Convert.ToSingle(ActualMargin.Left - offsetX);
                if (originX < 0.0f)
                {
                    originX = 0.0f;
                }
                // Converts back to image pixels: the source rectangle starts where the scroll
                // position lands after allowing for TopLeft and the clamped screen origin.
                float scrollX = Convert.ToSingle(origin.X - ((offset.X - originX) / scale));

                double offsetY = (origin.Y * scale);
                float originY = Convert.ToSingle(this.ActualMargin.Top - offsetY);
                if (originY < 0.0f)
                {
                    originY = 0.0f;
                }
                float scrollY = Convert.ToSingle(origin.Y - ((offset.Y - originY) / scale));

                System.Drawing.PointF controlOrigin = new System.Drawing.PointF(originX, originY);
                SKPoint scrollOrigin = new SKPoint(scrollX, scrollY);

                float sourceWidth, sourceHeight, destinationWidth, destinationHeight;

                // Calculate destination width and height based on viewport vs image size
                if (logicalSize.Width > clientSize.Width)
                {
                    // When the zoomed image is wider than the control, only the pixels that fit
                    // are sampled: a client width of 800, origin 0 and zoom 2 take 400 source
                    // pixels and stretch them over 800. Otherwise the whole image width maps onto
                    // the adjusted view width.
                    sourceWidth = Convert.ToSingle((clientSize.Width - originX) / scale);
                    destinationWidth = clientSize.Width - originX;
                }
                else
                {
                    sourceWidth = this._image?.Width ?? logicalSize.Width;
                    destinationWidth = logicalSize.Width;
                }
                if (logicalSize.Height > clientSize.Height)
                {
                    // Same split as for the width: the source height is clipped to the visible
                    // client height, or the whole image maps onto the adjusted view height.
                    sourceHeight = Convert.ToSingle((clientSize.Height - originY) / scale);
                    destinationHeight = clientSize.Height - originY;

                }
                else
                {
                    sourceHeight = this._image?.Height ?? logicalSize.Height;
                    destinationHeight = logicalSize.Height;
                }

                SKRect scaled = SKRect.Create(
                    scrollOrigin.X,
                    scrollOrigin.Y,
                    sourceWidth,
                    sourceHeight
                );
                SKRect boundaries = SKRect.Create(
                    controlOrigin.X,
                    controlOrigin.Y,
                    destinationWidth,
                    destinationHeight
                );

                // Render the image
                if (_image == null)
                {
                    return;
                }

                // The grayscale copy is rebuilt only when none exists or the previous paint was in
                // colour, so repeated grayscale paints reuse it. Colour mode drops the copy, and
                // the original is drawn when no copy could be made.
                SKImage imageToDraw;
                if (_isGrayscale)
                {
                    if (_scaledImage == null || !lastGrayScale)
                    {
                        _scaledImage?.Dispose();
                        _scaledImage = ApplyScaleAndColorMatrix(_image, 1f, GrayScaleColorMatrix);
                    }

                    imageToDraw = _scaledImage ?? this._image;
                }
                else
                {
                    if (_scaledImage != null)
                    {
                        _scaledImage.Dispose();
                        _scaledImage = null;
                    }
                    imageToDraw = this._image;
                }

                lastGrayScale = _isGrayscale;

                lastSource = scaled;
                lastDestination = boundaries;
                // Linear filtering with linear mipmaps smooths the result when the zoom shrinks or
                // enlarges the image.
                canvas.DrawImage(imageToDraw, scaled, boundaries, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));

                // Draw associations
                Usages.Clear();
                // Usages is reset to one global entry before the overlay paints; hit testing in
                // SetSelectableAtPoint and SetSelectedAtPoint reads this list. Canvas is exposed
                // to the association painters only while they run.
                Usages.Add(new UsageStruct(UsageType.Global, 0));
                Canvas = canvas;
                string rootPath = this.ImageView?.RootPath ?? string.Empty;

                // For PDFs the overlay belongs to one page, so it is painted only when the shown
                // page equals the view's Page.
                if (this is PDFViewLayout pageLayout)
                {
                    if (pageNumber == pageLayout.View?.Page && pageLayout.View.Overlay != null)
                    {
                        pageLayout.View.Overlay.Paint(this, rootPath, xratio, yratio);
                    }
                }
                else if (View?.Overlay != null)
                {
                    View.Overlay.Paint(this, rootPath, xratio, yratio);
                }

                // While editing, an edited vector is highlighted on its own. Otherwise every
                // member of the selection group is painted as selected, and the hover and selected
                // items get their own editing highlight only when they are not group members.
                // Selected is skipped when it equals Selectable, so it is not painted twice.
                if (editingControl != null)
                {
                    if (editingControl.EditingVector != null)
                    {
                        editingControl.EditingVector.PaintEditingSelected(this);
                    }
                    else
                    {
                        bool singleSelectable = true;
                        bool singleSelected = true;

                        if (editingControl.SelectionGroup != null)
                        {
                            foreach (Association assoc in editingControl.SelectionGroup)
                            {
                                if (assoc == Selectable)
                                {
                                    singleSelectable = false;
                                }
                                if (assoc == Selected)
                                {
                                    singleSelected = false;
                                }
                                assoc.PaintSelected(this, true);
                            }
                        }

                        if (singleSelectable && Selectable is Association association)
                        {
                            association.PaintEditingSelectable(this);
                        }

                        if (singleSelected && Selected is Association association2 && Selected != Selectable)
                        {
                            association2.PaintEditingSelected(this);
                        }
                    }
                }
                else
                {
                    // Outside editing, the hover and selected associations get their plain
                    // highlights.
                    if (Selectable is Association association)
                    {
                        association.PaintSelectable(this);
                    }
                    if (Selected is Association association1)
                    {
                        association1.PaintSelected(this, false);
                    }
                }

                // Cleared so associations cannot draw on this canvas outside a paint pass.
                Canvas = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns the pixels 90 degrees clockwise. If _image is also a cached PDF page, the cache
        /// slot is pointed at the new image before the old one is disposed. The grayscale copy is
        /// dropped so the next paint rebuilds it in the new orientation.
        /// </summary>
        public void RotateClockwise()
        {
            {
                var newImage = RotateImage(_image, 90);
                if (newImage != null)
                {
                    // A cached PDF page is replaced in the cache by its rotated copy.
                    if (this is PDFViewLayout pdfLayout && pdfLayout.Pages != null)
                    {
                        int index = Array.IndexOf(pdfLayout.Pages, _image);
                        if (index >= 0)
                        {
                            pdfLayout.Pages[index] = newImage;
                        }
                    }
                    try
                    {
                        _image?.Dispose();
                    }
                    catch
                    {
                    }
                    _image = newImage;
                }
            }
            if (_scaledImage != null)
            {
                try
                {
                    _scaledImage.Dispose();
                    _scaledImage = null;
                }
                catch
                {
                }
            }
            // Rotation advances None, 90, 180, 270 and back to None; the +1 step relies on the
            // enum members being consecutive in that order. It advances even when no image is
            // held, so a later LoadImage still applies it.
            if (this.Rotation == Rotation.Rotated270)
            {
                this.Rotation = Rotation.None;
            }
            else
            {
                this.Rotation = this.Rotation + 1;
            }

            // The overlay is invalidated and ViewChanged raised so both are redrawn against the
            // new orientation.
            View?.Overlay?.Invalidate();
            OnViewChanged(EventArgs.Empty);
        }

        /// <summary>
        /// A 270-degree clockwise turn equals 90 degrees counter-clockwise; the cache update and
        /// grayscale reset work as in RotateClockwise.
        /// </summary>
        public void RotateCounterClockwise()
        {
            {
                var newImage = RotateImage(_image, 270);
                if (newImage != null)
                {
                    // A cached PDF page is replaced in the cache by its rotated copy.
                    if (this is PDFViewLayout pdfLayout && pdfLayout.Pages != null)
                    {
                        int index = Array.IndexOf(pdfLayout.Pages, _image);
                        if (index >= 0)
                        {
                            pdfLayout.Pages[index] = newImage;
                        }
                    }
                    try
                    {
                        _image?.Dispose();
                    }
                    catch
                    {
                    }
                    _image = newImage;
                }
            }

            if (_scaledImage != null)
            {
                try
                {
                    _scaledImage.Dispose();
                    _scaledImage = null;
                }
                catch
                {
                }
            }
            // Steps backwards through the quarter turns, with None wrapping round to Rotated270.
            if (this.Rotation == Rotation.None)
            {
                this.Rotation = Rotation.Rotated270;
            }
            else
            {
                this.Rotation = this.Rotation - 1;
            }

            View?.Overlay?.Invalidate();
            OnViewChanged(EventArgs.Empty);
        }

        public override SKSize ViewSize
        {
            get
            {
                var img = this._image;
                // A zero native handle or any exception reading the size gives an empty size
                // instead of failing the caller.
                if (img == null || img.Handle == IntPtr.Zero)
                    return SKSize.Empty;

                try
                {
                    return new SKSize(img.Width, img.Height);
                }
                catch
                {
                    return SKSize.Empty;
                }
            }
        }

        public override bool SetSelectableAtPoint(SKPoint canvasPoint)
        {
            Overlay overlay = View?.Overlay;
            if (overlay?.Associations == null)
            {
                return false;
            }
            SKPoint adjustedPoint = GetAdjustedMousePoint(new Avalonia.Point(canvasPoint.X, canvasPoint.Y));
            // The canvas point is mapped into image coordinates and truncated to whole pixels
            // before the hit test.
            SKPointI point = new SKPointI((int)adjustedPoint.X, (int)adjustedPoint.Y);
            bool selectableChanged = false;
            bool foundSelectable = false;
            foreach (Association association in overlay.Associations)
            {
                // The first association in overlay order that contains the point wins; a
                // previously hovered association that no longer matches is cleared. The result is
                // true only when Selectable actually changed, so an unchanged hover avoids a
                // repaint.
                if (!foundSelectable && association.ContainsPoint(point, Usages, this))
                {
                    if (Selectable != association)
                    {
                        Selectable = association;
                        selectableChanged = true;
                    }
                    foundSelectable = true;
                }
                else if (Selectable == association)
                {
                    Selectable = null;
                    selectableChanged = true;
                }
            }
            return selectableChanged;
        }

        public override bool SetSelectedAtPoint(SKPoint canvasPoint)
        {
            Overlay overlay = View?.Overlay;
            if (overlay?.Associations == null)
            {
                return false;
            }
            SKPoint adjustedPoint = GetAdjustedMousePoint(new Avalonia.Point(canvasPoint.X, canvasPoint.Y));
            SKPointI point = new SKPointI((int)adjustedPoint.X, (int)adjustedPoint.Y);
            bool selectedChanged = false;
            bool foundSelected = false;
            foreach (Association association in overlay.Associations)
            {
                // Same first-match rule as SetSelectableAtPoint, applied to Selected instead of
                // the hover item.
                if (!foundSelected && association.ContainsPoint(point, Usages, this))
                {
                    if (Selected != association)
                    {
                        Selected = association;
                        selectedChanged = true;
                    }
                    foundSelected = true;
                }
                else if (Selected == association)
                {
                    Selected = null;
                    selectedChanged = true;
                }
            }
            return selectedChanged;
        }

        /// <summary>
        /// Both parameters are ignored here; the size comes from the held image, so it reflects the
        /// current rotation and is empty when no image is loaded.
        /// </summary>
        public virtual SKSize ScaledViewSize(ProjectData design, string filename)
        {
            if (_image != null)
            {
                return new SKSize(_image.Width, _image.Height);
            }
            return SKSize.Empty;
        }

        private Rotation _rotation;
        public override Rotation Rotation
        {
            get
            {
                return _rotation;
            }

            // Only stores the value; the pixels are turned by the rotate methods or by the next
            // LoadImage.
            set
            {
                _rotation = value;
            }
        }

        private static SKImage FlipHorizontal(SKImage source)
        {
            if (source == null)
            {
                return null;
            }

            using (SKSurface sKSurface = SKSurface.Create(new SKImageInfo(source.Width, source.Height)))
            {
                SKCanvas sKCanvas = sKSurface.Canvas;
                // Scaling x by -1 around the vertical centre line mirrors the image left to right
                // inside a surface of the same size.
                sKCanvas.Scale(-1, 1, source.Width / 2f, 0);
                sKCanvas.DrawImage(source, 0, 0, null);
                return sKSurface.Snapshot();
            }
        }

        private static SKImage FlipVertical(SKImage source)
        {
            {
                if (source == null)
                {
                    return null;
                }

                using (SKSurface sKSurface = SKSurface.Create(new SKImageInfo(source.Width, source.Height)))
                {
                    SKCanvas sKCanvas = sKSurface.Canvas;
                    // Scaling y by -1 around the horizontal centre line mirrors the image top to
                    // bottom.
                    sKCanvas.Scale(1, -1, 0, source.Height / 2f);
                    sKCanvas.DrawImage(source, 0, 0, null);
                    return sKSurface.Snapshot();
                }
            }
        }

        private static SKImage RotateImage(SKImage source, float degrees)
        {
            {
                if (source == null)
                {
                    return null;
                }

                // Quarter turns swap width and height: a 400x300 image turned 90 degrees needs a
                // 300x400 surface. Any other angle keeps the source size, so the turned corners
                // are clipped.
                int width = (degrees == 90 || degrees == 270) ? source.Height : source.Width;
                int height = (degrees == 90 || degrees == 270) ? source.Width : source.Height;

                using (SKSurface surface = SKSurface.Create(new SKImageInfo(width, height)))
                {
                    SKCanvas canvas = surface.Canvas;
                    // Moves to the centre of the target surface, rotates there, then offsets by
                    // half the source size so the source is drawn centred; for 400x300 at 90
                    // degrees that is (150, 200), then (-200, -150).
                    canvas.Translate(width / 2f, height / 2f);
                    canvas.RotateDegrees(degrees);
                    canvas.Translate(-source.Width / 2f, -source.Height / 2f);
                    canvas.DrawImage(source, 0, 0, null);
                    return surface.Snapshot();
                }
            }
        }

        private static SKImage ApplyScaleAndColorMatrix(SKImage source, float scale, float[] colorMatrix)
        {
            using SKSurface surface = SKSurface.Create(new SKImageInfo((int)(source.Width * scale), (int)(source.Height * scale)));
            // The surface and destination sizes are truncated to whole pixels: a 1001x600 source
            // at scale 0.5 gives 500x300.
            SKCanvas canvas = surface.Canvas;

            // Calculate scaled destination rect
            int scaledWidth = (int)(source.Width * scale);
            int scaledHeight = (int)(source.Height * scale);

            SKRect destRect = new SKRect(0, 0, scaledWidth, scaledHeight);

            using (SKPaint paint = new SKPaint())
            {
                // A null matrix draws a plain resampled copy with no colour change.
                if (colorMatrix != null)
                {
                    paint.ColorFilter = SKColorFilter.CreateColorMatrix(colorMatrix);
                }

                // Draw source image scaled to destRect with paint filter applied
                canvas.DrawImage(source, destRect, new SKSamplingOptions(SKCubicResampler.Mitchell), paint);

                return surface.Snapshot();
            }
        }
    }
}
