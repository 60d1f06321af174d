/*
 * Displays one page of a PDF file as a bitmap in a scrollable canvas, with text search and mouse
 * selection drawn over it. SetSource loads the file bytes and renders the requested page; after
 * that, every change to zoom, zoom mode or page goes through InvalidateCurrentPage, which clears
 * the selection, re-renders the page and re-reads its letters. The page is rasterised through
 * PDFtoImage, while PdfPig reopens the same bytes to read words and letters. Both results are
 * mapped into canvas pixels at the DPI given by CalculateRenderDpi. Search and selection
 * highlights are drawn on top of the bitmap in OnPaintSurface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Labs.Controls;
using MsBox.Avalonia;
using MsBox.Avalonia.Base;
using MsBox.Avalonia.Enums;
using PDFtoImage;
using SkiaSharp;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using EVRALIX.Project.Text;
using EVRALIX.Workbench;
using Page = UglyToad.PdfPig.Content.Page;

namespace EVRALIX.Views
{
    /// <summary>
    /// Custom PDF viewer that combines PDFtoImage for PDF rendering with Avalonia.Labs
    /// SKCanvasView for display.
    /// </summary>
    public partial class PDFViewBox2 : UserControl
    {
        #region Fields

        /// <summary>
        /// Percentage that CalculateRenderDpi turns into a render DPI: 100 gives 150 DPI and 200
        /// gives 300 DPI.
        /// </summary>
        private double _zoom = 100.0;
        private PDFZoomMode _zoomMode;
        private int _pageCount;
        /// <summary>
        /// One-based page number; 0 means no page has been shown yet.
        /// </summary>
        private int _currentPage;
        private DescriptionSource _source;
        private WorkbenchDiagnostic _diagnostic;

        // PDF document data
        private byte[] _pdfBytes;

        // Rendered bitmap of the current page
        private SKBitmap _currentBitmap;

        // Search state
        private string _currentSearchText;
        /// <summary>
        /// Page that search results are ordered from, so the first Find jumps to the first match at
        /// or after the page being viewed.
        /// </summary>
        private int _searchStartPage;
        /// <summary>
        /// Render DPI in effect when the highlight rects in _searchMatches were computed.
        /// </summary>
        private int _searchDpi;
        /// <summary>
        /// Non-null only after a PDF has loaded; Find uses it to tell whether a document is open.
        /// </summary>
        private string _pdfFilePath;
        private readonly List<SearchMatch> _searchMatches = new List<SearchMatch>();
        /// <summary>
        /// Index into _searchMatches of the highlighted match; -1 means Find has not yet advanced
        /// to any match.
        /// </summary>
        private int _currentMatchIndex = -1;

        // Selection state
        private bool _isSelecting;
        /// <summary>
        /// Drag start and end in canvas pixels, so they match the letter rectangles cached at the
        /// current render DPI.
        /// </summary>
        private SKPoint _selectionStartCanvas;
        private SKPoint _selectionEndCanvas;
        private readonly List<SelectedLetter> _selectedLetters = new List<SelectedLetter>();
        private string _selectedText = string.Empty;

        // Cached page letters for the current page (for selection hit-testing)
        private int _cachedLettersPage = -1;
        private readonly List<CachedLetter> _cachedPageLetters = new List<CachedLetter>();
        /// <summary>
        /// Page height in PDF points, used to flip letter Y coordinates from bottom-up to top-down.
        /// </summary>
        private double _cachedPageHeight;

        #endregion

        #region Public Properties

        /// <summary>
        /// Zoom percentage. 100 = natural size at 150 DPI.
        /// </summary>
        public double Zoom
        {
            get => _zoom;
            set
            {
                // No range check here; CalculateRenderDpi keeps the render at 72 DPI or more, but
                // the stored value stays as set.
                _zoom = value;
                InvalidateCurrentPage();
            }
        }

        /// <summary>
        /// Controls how the PDF is zoomed (FitWidth, FitVisible, FitHeight).
        /// </summary>
        public PDFZoomMode ZoomMode
        {
            get => _zoomMode;
            set
            {
                // RecalculateZoom recomputes _zoom for the fit modes and re-renders; in Custom
                // mode it only re-renders at the current zoom.
                _zoomMode = value;
                RecalculateZoom();
            }
        }

        /// <summary>
        /// Total number of pages in the loaded PDF.
        /// </summary>
        public int PageCount
        {
            get => _pageCount;
            private set
            {
                _pageCount = value;
                // Raised on every assignment, even when the value does not change, so SetSource
                // can raise it twice: once when it resets to 0 and once with the real count.
                OnPageCountChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Current page number (1-based).
        /// </summary>
        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                // Assigning the same page does nothing. There is no range check; RenderCurrentPage
                // skips pages outside 1..PageCount, which leaves no bitmap.
                if (_currentPage == value) return;
                _currentPage = value;
                InvalidateCurrentPage();
            }
        }

        /// <summary>
        /// The DescriptionSource that determines the filename being displayed.
        /// </summary>
        public DescriptionSource Source => _source;

        #endregion

        #region Events

        public event EventHandler PageCountChanged;

        protected virtual void OnPageCountChanged(EventArgs e)
        {
            PageCountChanged?.Invoke(this, e);
        }

        #endregion

        #region Constructor

        public PDFViewBox2()
        {
            // OnLoaded detaches these handlers and attaches them again, so attaching them here as
            // well does not make them fire twice.
            InitializeComponent();

            // Wire up mouse and keyboard events for text selection
            CanvasView.PointerPressed += OnCanvasPointerPressed;
            CanvasView.PointerMoved += OnCanvasPointerMoved;
            CanvasView.PointerReleased += OnCanvasPointerReleased;
            CanvasView.KeyDown += OnCanvasKeyDown;
        }

        #endregion

        #region Source / File Management

        /// <summary>
        /// Sets the PDF source from a diagnostic and description source.
        /// Resolves the filename, checks for PDF extension, and loads the document.
        /// </summary>
        public void SetSource(WorkbenchDiagnostic diagnostic, DescriptionSource descriptionSource)
        {
            // Giving the same source again keeps the loaded document and page. OnLoaded clears
            // _source first so it can force a reload.
            if (_source == descriptionSource) return;

            _diagnostic = diagnostic;
            _source = descriptionSource;

            // Dispose old rendering resources
            DisposeBitmap();
            // State is reset before the source is checked, so a null or unusable source leaves an
            // empty viewer instead of the old document.
            _pdfBytes = null;
            _pdfFilePath = null;
            ClearSearch();
            PageCount = 0;

            if (_source == null)
                return;

            // Only these three source kinds refer to a file on disk; any other kind leaves the
            // viewer empty.
            if (_source.TextSource != TextSourceType.File &&
                _source.TextSource != TextSourceType.ReferenceDocument &&
                _source.TextSource != TextSourceType.DetectionReferenceDocument)
                return;

            if (_diagnostic == null)
                return;

            string filename = _source.GetResolvedFilename(_diagnostic);
            if (string.IsNullOrWhiteSpace(filename) || !File.Exists(filename))
                return;

            // Only the extension decides whether the file is loaded; ".PDF" is accepted because
            // the extension is lowercased.
            string extension = Path.GetExtension(filename).ToLower();
            if (extension != ".pdf")
                return;

            // Load the PDF document
            try
            {
                _pdfFilePath = filename;
                _pdfBytes = File.ReadAllBytes(filename);
                // PDFtoImage counts the pages from the bytes; if reading or counting throws, the
                // catch leaves an empty document.
                PageCount = _pdfBytes != null ? Conversion.GetPageCount(_pdfBytes) : 0;
            }
            catch
            {
                _pdfBytes = null;
                PageCount = 0;
                return;
            }

            if (_pageCount <= 0)
                return;

            // The source's page is used if it has one, otherwise page 1.
            int page = descriptionSource?.Page ?? 1;
            // If the page is unchanged the CurrentPage setter returns early, so the new document
            // is rendered through an explicit InvalidateCurrentPage.
            if (CurrentPage != page)
                CurrentPage = page;
            else
                InvalidateCurrentPage();
        }

        /// <summary>
        /// Sets the current page, triggering a re-render.
        /// </summary>
        public void SetCurrentPage(int page)
        {
            CurrentPage = page;
        }

        /// <summary>Clears the search overlay and state.</summary>
        public void ClearSearch()
        {
            _searchMatches.Clear();
            _currentMatchIndex = -1;
            _currentSearchText = null;
            CanvasView.InvalidateVisual();
        }

        #endregion

        #region Search

        /// <summary>
        /// Find the next occurrence of text, starting from the current page.
        /// Searches across all pages, wrapping around.
        /// </summary>
        public void Find(string text)
        {
            if (_pdfFilePath == null || _pageCount == 0) return;

            // Surrounding whitespace is ignored, so "  foo " and "foo" count as the same search
            // and step through the same match list.
            string searchText = text.Trim();
            if (string.IsNullOrEmpty(searchText)) return;

            // A new search term rebuilds the index; repeating the same term moves to the next
            // match instead.
            if (_currentSearchText != searchText)
            {
                _currentSearchText = searchText;
                _searchStartPage = _currentPage;
                _currentMatchIndex = -1;
                BuildSearchIndex(searchText);
            }

            if (_searchMatches.Count == 0)
            {
                NotFoundDialog(searchText);
                // Clearing the term makes the next Find with the same text search again instead of
                // reusing an empty index.
                _currentSearchText = null;
                return;
            }

            // Index moves from -1 to 0 on the first call and wraps to 0 after the last match. For
            // example, with 3 matches it goes 0, 1, 2, 0.
            _currentMatchIndex++;
            if (_currentMatchIndex >= _searchMatches.Count)
                _currentMatchIndex = 0;

            SearchMatch match = _searchMatches[_currentMatchIndex];
            if (_currentPage != match.PageNumber)
            {
                // The field is set directly and RenderCurrentPage is called, not the CurrentPage
                // setter. The page is re-rendered and its letters recached, but
                // InvalidateCurrentPage's selection clearing and DPI check are skipped.
                _currentPage = match.PageNumber;
                RenderCurrentPage();
            }

            CanvasView.InvalidateVisual();
        }

        /// <summary>
        /// Search all pages of the PDF, find all matches, compute highlight rects.
        /// </summary>
        private void BuildSearchIndex(string searchText)
        {
            _searchMatches.Clear();
            // The DPI is recorded before the rectangles are built, so InvalidateCurrentPage can
            // tell when a zoom change has made them out of date.
            _searchDpi = CalculateRenderDpi();
            if (_pdfBytes == null || _pageCount == 0) return;

            try
            {
                using (UglyToad.PdfPig.PdfDocument doc =
                    UglyToad.PdfPig.PdfDocument.Open(_pdfBytes))
                {
                    int totalPages = doc.NumberOfPages;
                    for (int offset = 0; offset < totalPages; offset++)
                    {
                        // Visits every page once, starting at _searchStartPage and wrapping. With
                        // 5 pages and a start of 4, it visits 4, 5, 1, 2, 3, so matches are stored
                        // in that order.
                        int pageNum = ((_searchStartPage - 1 + offset) % totalPages) + 1;
                        Page page = doc.GetPage(pageNum);
                        List<Word> words = page.GetWords().ToList();
                        double pageHeight = page.Height;
                        FindMatchesOnPage(words, searchText, pageNum, pageHeight);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Joins the page's words with single spaces and finds every case-insensitive occurrence,
        /// so a match can span words. Line breaks and the gaps between words are both seen as one
        /// space.
        /// </summary>
        private void FindMatchesOnPage(List<Word> words, string searchText, int pageNumber, double pageHeight)
        {
            string combinedText = string.Join(" ", words.Select(w => w.Text));
            int searchOffset = 0;
            StringComparison comp = StringComparison.OrdinalIgnoreCase;

            // Each search starts just after the previous match, so matches do not overlap. In
            // "aaaa", "aa" matches at 0 and 2 only.
            while ((searchOffset = combinedText.IndexOf(searchText, searchOffset, comp)) >= 0)
            {
                List<SKRect> rects = MapTextOffsetToWordBounds(
                    words, searchOffset, searchText.Length, pageHeight);

                // A match is dropped if no word rectangle covers it.
                if (rects.Count > 0)
                {
                    _searchMatches.Add(new SearchMatch
                    {
                        PageNumber = pageNumber,
                        HighlightRects = rects
                    });
                }

                searchOffset += searchText.Length;
            }
        }

        /// <summary>
        /// Walk the words list accumulating character offsets (+ 1 for each joining space).
        /// Collect the bounding rects of all words that overlap the match window.
        /// </summary>
        private List<SKRect> MapTextOffsetToWordBounds(
            List<Word> words, int matchStart, int matchLength, double pageHeight)
        {
            // Example: the words "Hello", "big", "world" join to "Hello big world". A search for
            // "big wor" gives start 6, end 13. "Hello" spans 0–5 and does not overlap. "big" spans
            // 6–9 and overlaps. "world" spans 10–15 and overlaps. charOffset then reaches 16,
            // which is 13 or more, so the loop stops with two rectangles.
            List<SKRect> rects = new List<SKRect>();
            int charOffset = 0;
            int matchEnd = matchStart + matchLength;

            foreach (Word word in words)
            {
                int wordStart = charOffset;
                int wordEnd = charOffset + word.Text.Length;

                // Overlap is tested with half-open ranges, so a word that only touches the
                // window's edge is not included.
                if (wordEnd > matchStart && wordStart < matchEnd)
                {
                    PdfRectangle bb = word.BoundingBox;
                    rects.Add(PdfRectToSkia(bb, pageHeight));
                }

                charOffset = wordEnd + 1; // +1 for the joining space
                // The words are in joined-string order, so no later word can reach into the match
                // and the walk stops early.
                if (charOffset >= matchEnd) break;
            }

            return rects;
        }

        /// <summary>
        /// Convert a PDF word bounding box to a canvas SKRect.
        /// PDF coords: Y from bottom; canvas coords: Y from top.
        /// </summary>
        private SKRect PdfRectToSkia(PdfRectangle pdfRect, double pageHeight)
        {
            // Uses the current zoom's DPI, so rectangles built here are only valid until the zoom
            // changes the DPI.
            float dpi = CalculateRenderDpi();
            float scale = dpi / 72f;

            // PDF points are 1/72 inch. Example: at 150 DPI the scale is about 2.083; on a
            // 792-point page, a box with left 72, top 720 and bottom 710 maps to left 150, top 150
            // and bottom about 170.8.
            float left   = (float)(pdfRect.Left * scale);
            float top    = (float)((pageHeight - pdfRect.Top) * scale);
            float right  = (float)(pdfRect.Right * scale);
            float bottom = (float)((pageHeight - pdfRect.Bottom) * scale);

            return new SKRect(left, top, right, bottom);
        }

        private void NotFoundDialog(string text)
        {
            IMsBox<ButtonResult> messageBox = MessageBoxManager.GetMessageBoxStandard(
                "Text Not Found",
                "Text [" + text + "] not found.",
                ButtonEnum.Ok,
                Icon.Error,
                null,
                WindowStartupLocation.CenterScreen);

            // The box is modal to the owning window when the control sits in a Window, otherwise
            // it opens on its own. Neither call is awaited, so Find returns at once.
            Window parent = TopLevel.GetTopLevel(this) as Window;
            if (parent != null)
                messageBox.ShowWindowDialogAsync(parent);
            else
                messageBox.ShowAsync();
        }

        #endregion

        #region Page Rendering

        private void InvalidateCurrentPage()
        {
            // Selection and cached letters hold pixel positions for one page at one DPI, so they
            // are dropped whenever the page or zoom changes.
            ClearSelection();
            _cachedPageLetters.Clear();
            _cachedLettersPage = -1;
            // Search rectangles are rebuilt only when the DPI has actually changed. Matches and
            // the current index stay valid because the page order does not change.
            if (_currentSearchText != null && _searchDpi != CalculateRenderDpi())
                BuildSearchIndex(_currentSearchText);
            RenderCurrentPage();
            CanvasView.InvalidateVisual();
        }

        /// <summary>
        /// Renders the current PDF page using PDFtoImage.Conversion.ToImage.
        /// The resulting SKBitmap is used by the canvas in OnPaintSurface.
        /// </summary>
        private void RenderCurrentPage()
        {
            // The old bitmap is freed first, so any early return or failure below leaves nothing
            // drawn except the white background.
            DisposeBitmap();

            if (_pdfBytes == null || _pageCount == 0 || _currentPage <= 0)
                return;

            int pageIndex = _currentPage - 1;
            if (pageIndex < 0 || pageIndex >= _pageCount)
                return;

            try
            {
                int dpi = CalculateRenderDpi();
                // The renderer gets only a DPI, with no fixed size, so the bitmap's pixel size
                // follows the page size times DPI/72, the same scale PdfRectToSkia uses.
                RenderOptions options = new RenderOptions(
                    Dpi: dpi,
                    Width: null,
                    Height: null,
                    WithAnnotations: true,
                    WithFormFill: true,
                    WithAspectRatio: true,
                    Rotation: PdfRotation.Rotate0,
                    AntiAliasing: PdfAntiAliasing.All,
                    BackgroundColor: SKColors.White,
                    Bounds: null,
                    UseTiling: false,
                    DpiRelativeToBounds: false,
                    Grayscale: false);

                _currentBitmap = _pdfBytes != null
                    ? Conversion.ToImage(_pdfBytes, pageIndex, null, options)
                    : null;

                // The canvas is sized to the bitmap's pixels so the surrounding ScrollView can
                // scroll across the whole page.
                UpdateCanvasSize();
                // Letters are recached on every render, and PdfPig parses the bytes again each
                // time.
                CachePageLetters();
            }
            catch
            {
                _currentBitmap = null;
            }
        }

        /// <summary>
        /// Extract letter bounding boxes from the current PDF page and cache them
        /// for fast hit-testing during text selection.
        /// </summary>
        private void CachePageLetters()
        {
            // The cache is marked invalid up front and _cachedLettersPage is set only after every
            // letter is added. A failure partway through therefore turns selection off instead of
            // leaving a partial list.
            _cachedPageLetters.Clear();
            _cachedLettersPage = -1;

            if (_pdfBytes == null || _pageCount == 0 || _currentPage <= 0)
                return;

            try
            {
                using (UglyToad.PdfPig.PdfDocument doc =
                    UglyToad.PdfPig.PdfDocument.Open(_pdfBytes))
                {
                    Page page = doc.GetPage(_currentPage);
                    _cachedPageHeight = page.Height;

                    foreach (Letter letter in page.Letters)
                    {
                        PdfRectangle bb = letter.BoundingBox;
                        SKRect canvasRect = PdfRectToSkia(bb, _cachedPageHeight);

                        _cachedPageLetters.Add(new CachedLetter
                        {
                            Character = letter.Value,
                            CanvasRect = canvasRect,
                            PdfY = bb.Bottom
                        });
                    }

                    _cachedLettersPage = _currentPage;
                }
            }
            catch
            {
                // Letter extraction is optional; don't fail rendering
            }
        }

        /// <summary>
        /// Examples: zoom 100 gives 150 DPI, zoom 66.7 gives 100 DPI, and zoom 40 would give 60,
        /// which is raised to 72.
        /// </summary>
        private int CalculateRenderDpi()
        {
            double zoomFactor = _zoom / 100.0;
            int baseDpi = 150;
            return Math.Max(72, (int)(baseDpi * zoomFactor));
        }

        private void RecalculateZoom()
        {
            // Needs a loaded document and a laid-out viewport; before the first layout the
            // viewport size is zero and nothing happens.
            if (_currentBitmap == null && _pdfBytes == null) return;

            double availableWidth = ScrollView.Viewport.Width;
            double availableHeight = ScrollView.Viewport.Height;

            if (availableWidth <= 0 || availableHeight <= 0) return;

            if (_pdfBytes == null || _pageCount <= 0) return;

            double pageWidth, pageHeight;
            try
            {
                using (UglyToad.PdfPig.PdfDocument doc =
                    UglyToad.PdfPig.PdfDocument.Open(_pdfBytes))
                {
                    // Measures the current page, or page 1 when none has been shown yet, so the
                    // fit uses that page's size.
                    Page page = doc.GetPage(Math.Max(1, _currentPage));
                    pageWidth = page.Width;
                    pageHeight = page.Height;
                }
            }
            catch
            {
                return;
            }

            if (pageWidth <= 0 || pageHeight <= 0) return;

            // At 100% zoom one PDF point is rendered as 150/72 pixels
            double pixelsPerPoint = 150.0 / 72.0;

            switch (_zoomMode)
            {
                case PDFZoomMode.FitWidth:
                    // Example: a viewport 850 px wide and a page 612 points wide. At 100% the page
                    // is 612 × 150/72 = 1275 px, so zoom becomes 850/1275 × 100 ≈ 66.7, which
                    // renders at 100 DPI.
                    _zoom = (availableWidth / (pageWidth * pixelsPerPoint)) * 100.0;
                    break;
                case PDFZoomMode.FitVisible:
                    double fitW = availableWidth / (pageWidth * pixelsPerPoint);
                    double fitH = availableHeight / (pageHeight * pixelsPerPoint);
                    // The smaller of the two ratios makes the whole page fit both ways.
                    _zoom = Math.Min(fitW, fitH) * 100.0;
                    break;
                case PDFZoomMode.FitHeight:
                    _zoom = (availableHeight / (pageHeight * pixelsPerPoint)) * 100.0;
                    break;
            }

            // This path also runs in Custom mode, where no case matches. There the page is
            // simply re-rendered at the unchanged zoom.
            InvalidateCurrentPage();
        }

        private void UpdateCanvasSize()
        {
            // With no bitmap the canvas keeps its previous size.
            if (_currentBitmap == null) return;
            CanvasView.Width = _currentBitmap.Width;
            CanvasView.Height = _currentBitmap.Height;
        }

        #endregion

        #region Canvas Events

        private void OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKCanvas canvas = e.Surface.Canvas;
            // Draw order is white background, page bitmap, search highlights, then selection, so
            // the selection is drawn on top.
            canvas.Clear(SKColors.White);

            if (_currentBitmap == null) return;

            canvas.DrawBitmap(_currentBitmap, 0, 0);
            PaintSearchHighlights(canvas);
            PaintSelectionHighlight(canvas);
        }

        // ― Search highlights ― PaintSearchHighlights
        private void PaintSearchHighlights(SKCanvas canvas)
        {
            if (_searchMatches.Count == 0) return;

            using (var matchPaint = new SKPaint
            {
                Color     = new SKColor(255, 255, 0, 80),  // translucent yellow – other matches
                Style     = SKPaintStyle.Fill
            })
            using (var currentPaint = new SKPaint
            {
                Color     = new SKColor(255, 165, 0, 120), // translucent orange – current match fill
                Style     = SKPaintStyle.Fill
            })
            using (var borderPaint = new SKPaint
            {
                Color       = new SKColor(255, 140, 0, 200), // orange border – current match outline
                Style       = SKPaintStyle.Stroke,
                StrokeWidth = 2
            })
            {
                for (int i = 0; i < _searchMatches.Count; i++)
                {
                    SearchMatch match = _searchMatches[i];
                    // Matches on other pages are skipped, so the list keeps all pages while only
                    // this page's rectangles are drawn.
                    if (match.PageNumber != _currentPage) continue;

                    bool isCurrent = i == _currentMatchIndex;
                    SKPaint fill = isCurrent ? currentPaint : matchPaint;

                    foreach (SKRect rect in match.HighlightRects)
                    {
                        canvas.DrawRect(rect, fill);
                        if (isCurrent)
                            canvas.DrawRect(rect, borderPaint);
                    }
                }
            }
        }

        // ― Text selection ― mouse events
        private void OnCanvasPointerPressed(object sender, PointerPressedEventArgs e)
        {
            // Clicking with no document open starts no selection.
            if (_pdfBytes == null || _pageCount == 0) return;

            Avalonia.Point pos = e.GetPosition(CanvasView);
            _selectionStartCanvas = new SKPoint((float)pos.X, (float)pos.Y);
            // A click without a drag gives a zero-size rectangle, which UpdateSelection treats as
            // selecting nothing.
            _selectionEndCanvas = _selectionStartCanvas;
            _isSelecting = true;
            _selectedLetters.Clear();
            _selectedText = string.Empty;
            // Focus is needed so the canvas gets the Ctrl+C and Ctrl+A key presses.
            CanvasView.Focus();
            CanvasView.InvalidateVisual();
        }

        private void OnCanvasPointerMoved(object sender, PointerEventArgs e)
        {
            // Moves only update the selection while the button is held after a press on the
            // canvas.
            if (!_isSelecting) return;

            Avalonia.Point pos = e.GetPosition(CanvasView);
            _selectionEndCanvas = new SKPoint((float)pos.X, (float)pos.Y);
            UpdateSelection();
            CanvasView.InvalidateVisual();
        }

        private void OnCanvasPointerReleased(object sender, PointerReleasedEventArgs e)
        {
            if (!_isSelecting) return;

            Avalonia.Point pos = e.GetPosition(CanvasView);
            _selectionEndCanvas = new SKPoint((float)pos.X, (float)pos.Y);
            // The drag is ended before the last update; the selection from this release stays in
            // place for copying.
            _isSelecting = false;
            UpdateSelection();
            CanvasView.InvalidateVisual();
        }

        // ― Text selection ― keyboard events
        private void OnCanvasKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+C: copy selected text to clipboard
            if (e.Key == Key.C && e.KeyModifiers.HasFlag(KeyModifiers.Control))
            {
                if (!string.IsNullOrEmpty(_selectedText))
                {
                    IClipboard clipboard = TopLevel.GetTopLevel(this)?.Clipboard;
                    // The clipboard write is not awaited. With no top-level or clipboard nothing
                    // is copied, but the key is still marked handled.
                    clipboard?.SetTextAsync(_selectedText);
                }
                e.Handled = true;
                return;
            }

            // Ctrl+A: select all text on current page
            if (e.Key == Key.A && e.KeyModifiers.HasFlag(KeyModifiers.Control))
            {
                SelectAllOnCurrentPage();
                e.Handled = true;
            }
        }

        private void SelectAllOnCurrentPage()
        {
            // Needs letters cached for the page on screen; otherwise Ctrl+A does nothing and the
            // existing selection stays as it is.
            if (_cachedLettersPage != _currentPage || _cachedPageLetters.Count == 0)
                return;

            _selectedLetters.Clear();
            foreach (CachedLetter cached in _cachedPageLetters)
            {
                _selectedLetters.Add(new SelectedLetter
                {
                    Character = cached.Character,
                    CanvasRect = cached.CanvasRect,
                    PdfY = cached.PdfY
                });
            }
            _selectedText = BuildSelectedText();
            CanvasView.InvalidateVisual();
        }

        /// <summary>
        /// Find letters that intersect the current canvas selection rect and assemble text.
        /// Uses cached page letters for fast local hit-testing.
        /// </summary>
        private void UpdateSelection()
        {
            _selectedLetters.Clear();
            _selectedText = string.Empty;

            if (_cachedLettersPage != _currentPage || _cachedPageLetters.Count == 0)
                return;

            SKRect selectionRect = NormalizeRect(_selectionStartCanvas, _selectionEndCanvas);
            // Drags under 2 pixels in both width and height are treated as clicks and select
            // nothing; a thin but long drag still selects.
            if (selectionRect.Width < 2 && selectionRect.Height < 2) return;

            foreach (CachedLetter cached in _cachedPageLetters)
            {
                // Any letter box that touches the rectangle is included, even if only partly
                // covered.
                if (selectionRect.IntersectsWith(cached.CanvasRect))
                {
                    _selectedLetters.Add(new SelectedLetter
                    {
                        Character = cached.Character,
                        CanvasRect = cached.CanvasRect,
                        PdfY = cached.PdfY
                    });
                }
            }

            _selectedText = BuildSelectedText();
        }

        /// <summary>
        /// Sort letters by reading order (top-to-bottom, left-to-right) and
        /// insert newlines when the vertical position changes.
        /// </summary>
        private string BuildSelectedText()
        {
            if (_selectedLetters.Count == 0) return string.Empty;

            // PDF Y grows upward, so sorting by PdfY descending puts letters higher on the page
            // first; letters with the same PdfY are then ordered left to right.
            List<SelectedLetter> sorted = _selectedLetters
                .OrderByDescending(l => l.PdfY)
                .ThenBy(l => l.CanvasRect.Left)
                .ToList();

            StringBuilder sb = new StringBuilder();
            double lineY = sorted[0].PdfY;
            const float lineThreshold = 3f;

            foreach (SelectedLetter letter in sorted)
            {
                // Letters whose bottoms are within 3 points of the current line's start stay on
                // that line. Example: with a line at 700, a letter at 698.5 joins it, while one at
                // 690 starts a new line and becomes the new reference.
                if (Math.Abs(letter.PdfY - lineY) > lineThreshold)
                {
                    sb.AppendLine();
                    lineY = letter.PdfY;
                }
                // No spaces are added between letters; only the letters' own values are joined.
                sb.Append(letter.Character);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Paint the selection highlight over canvas.
        /// </summary>
        private void PaintSelectionHighlight(SKCanvas canvas)
        {
            if (_selectedLetters.Count == 0) return;

            using (SKPaint selectionPaint = new SKPaint
            {
                Color = new SKColor(51, 153, 255, 80),
                Style = SKPaintStyle.Fill
            })
            {
                foreach (var letter in _selectedLetters)
                {
                    canvas.DrawRect(letter.CanvasRect, selectionPaint);
                }
            }
        }

        #endregion

        #region Utility

        /// <summary>
        /// Gives the same rectangle whichever way the pointer was dragged.
        /// </summary>
        private static SKRect NormalizeRect(SKPoint a, SKPoint b)
        {
            float left   = Math.Min(a.X, b.X);
            float top    = Math.Min(a.Y, b.Y);
            float right  = Math.Max(a.X, b.X);
            float bottom = Math.Max(a.Y, b.Y);
            return new SKRect(left, top, right, bottom);
        }

        private void ClearSelection()
        {
            _selectedLetters.Clear();
            _selectedText = string.Empty;
            // Also ends any drag in progress, so a page change during a drag stops selection until
            // the next press.
            _isSelecting = false;
        }

        protected override void OnSizeChanged(SizeChangedEventArgs e)
        {
            base.OnSizeChanged(e);
            // In Custom mode the zoom is kept as set when the control resizes.
            if (_zoomMode != PDFZoomMode.Custom)
                RecalculateZoom();
        }

        private void DisposeBitmap()
        {
            if (_currentBitmap != null)
            {
                _currentBitmap.Dispose();
                // Set to null so a second call does nothing and painting sees no bitmap.
                _currentBitmap = null;
            }
        }

        protected override void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);
            // Handlers are removed first so they are never attached twice.
            CanvasView.PointerPressed -= OnCanvasPointerPressed;
            CanvasView.PointerMoved -= OnCanvasPointerMoved;
            CanvasView.PointerReleased -= OnCanvasPointerReleased;
            CanvasView.KeyDown -= OnCanvasKeyDown;
            CanvasView.PointerPressed += OnCanvasPointerPressed;
            CanvasView.PointerMoved += OnCanvasPointerMoved;
            CanvasView.PointerReleased += OnCanvasPointerReleased;
            CanvasView.KeyDown += OnCanvasKeyDown;
            // OnUnloaded frees the bytes but keeps _source, so a control that is loaded again
            // reloads its last document here.
            if (_source != null && _pdfBytes == null)
            {
                DescriptionSource source = _source;
                int page = _currentPage;
                // Clearing _source gets past SetSource's same-source check, which would otherwise
                // keep the unloaded, empty state.
                _source = null;
                SetSource(_diagnostic, source);
                // Back to the page shown before unloading, which DescriptionControl still shows.
                if (page > 0 && page <= _pageCount)
                    CurrentPage = page;
            }
        }

        protected override void OnUnloaded(RoutedEventArgs e)
        {
            base.OnUnloaded(e);
            CanvasView.PointerPressed -= OnCanvasPointerPressed;
            CanvasView.PointerMoved -= OnCanvasPointerMoved;
            CanvasView.PointerReleased -= OnCanvasPointerReleased;
            CanvasView.KeyDown -= OnCanvasKeyDown;
            // Frees the bitmap and document data while the control is detached. _source,
            // _diagnostic and _currentPage are kept so OnLoaded can restore the view.
            DisposeBitmap();
            _pdfBytes = null;
            _pdfFilePath = null;
            _searchMatches.Clear();
            _selectedLetters.Clear();
            _cachedPageLetters.Clear();
        }

        #endregion
    }
}
