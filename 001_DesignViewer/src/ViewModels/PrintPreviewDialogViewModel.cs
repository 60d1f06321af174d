/*
 * Backs a print preview dialog: it holds one rendered page bitmap and its page size, and exposes
 * displayed image dimensions equal to the page size times a zoom factor clamped to 0.1–5.0. Zoom
 * is set by fit-to-page, fit-to-width, typed percent text or step commands, and manual zooming
 * clears both fit flags. Printing and orientation changes are delegated to callbacks that the host
 * injects through the Set methods; without them those commands do nothing. Fit modes need a
 * viewport size from UpdateViewport, so until then the constructor's 100% zoom stands.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DesignViewer.ViewModels;

internal class PrintPreviewDialogViewModel : ObservableObject
{
    private Bitmap? _pageBitmap;
    private double _pageWidth;
    private double _pageHeight;
    private Func<Task>? _printAction;
    private Func<bool, Task<(Bitmap Bitmap, double Width, double Height)>>? _reRenderAction;
    private Image? _printVisual;

    private double _zoom = 1.0;
    private string _zoomPercentText = "100%";
    private double _imageWidth;
    private double _imageHeight;
    private bool _isLandscape;
    private bool _isFitWidth;
    private bool _isFitPage = true; // Default: fit the whole page in the viewport
    private double _viewportWidth;
    private double _viewportHeight;

    /// <summary>
    /// Current zoom factor. 1.0 = 100%, 0.5 = 50%, 2.0 = 200%.
    /// </summary>
    public double Zoom
    {
        get => _zoom;
        private set
        {
            // The percent text is rewritten only when the factor actually changes.
            if (SetProperty(ref _zoom, value))
            {
                UpdateZoomDisplay();
            }
        }
    }

    /// <summary>
    /// Zoom percentage text for display and editing (e.g. "100%").
    /// </summary>
    public string ZoomPercentText
    {
        get => _zoomPercentText;
        set
        {
            // Unparseable text stays as typed and leaves zoom untouched; valid text such as "150"
            // becomes zoom 1.5 and is normalised to "150%".
            if (SetProperty(ref _zoomPercentText, value))
            {
                ApplyZoomFromText(value);
            }
        }
    }

    /// <summary>
    /// Width of the rendered image at the current zoom level (px).
    /// </summary>
    public double ImageWidth
    {
        get => _imageWidth;
        set => SetProperty(ref _imageWidth, value);
    }

    /// <summary>
    /// Height of the rendered image at the current zoom level (px).
    /// </summary>
    public double ImageHeight
    {
        get => _imageHeight;
        set => SetProperty(ref _imageHeight, value);
    }

    /// <summary>
    /// The rendered page image.
    /// </summary>
    public Bitmap? PageBitmap
    {
        get => _pageBitmap;
        private set => SetProperty(ref _pageBitmap, value);
    }

    /// <summary>
    /// Whether the page is landscape orientation.
    /// </summary>
    public bool IsLandscape
    {
        get => _isLandscape;
        private set => SetProperty(ref _isLandscape, value);
    }

    /// <summary>
    /// Whether "Fit to Width" mode is active.
    /// </summary>
    public bool IsFitWidth
    {
        get => _isFitWidth;
        set
        {
            // Only switching a mode on does anything; switching it off keeps the current zoom, and
            // clearing the other flag does not recurse because its value is false.
            if (SetProperty(ref _isFitWidth, value) && value)
            {
                IsFitPage = false;
                FitToWidth();
            }
        }
    }

    /// <summary>
    /// Whether "Fit to Page" mode is active.
    /// </summary>
    public bool IsFitPage
    {
        get => _isFitPage;
        set
        {
            if (SetProperty(ref _isFitPage, value) && value)
            {
                IsFitWidth = false;
                FitToPage();
            }
        }
    }

    public ICommand PrintCommand { get; }
    public ICommand PageSettingsCommand { get; }
    public ICommand ZoomOutCommand { get; }
    public ICommand ZoomInCommand { get; }

    public PrintPreviewDialogViewModel(Bitmap pageBitmap, double pageWidth, double pageHeight, bool isLandscape)
    {
        _pageBitmap = pageBitmap;
        _pageWidth = pageWidth;
        _pageHeight = pageHeight;
        _isLandscape = isLandscape;

        PrintCommand = new RelayCommand(OnPrint);
        PageSettingsCommand = new AsyncRelayCommand(OnPageSettings);
        ZoomOutCommand = new RelayCommand(OnZoomOut);
        ZoomInCommand = new RelayCommand(OnZoomIn);

        // Set initial image dimensions at 100% zoom
        ApplyZoom(1.0);
    }

    public void SetPrintAction(Func<Task> printAction)
    {
        _printAction = printAction;
    }

    public void SetReRenderAction(Func<bool, Task<(Bitmap Bitmap, double Width, double Height)>> reRender)
    {
        _reRenderAction = reRender;
    }

    public void SetPrintVisual(Image printVisual)
    {
        _printVisual = printVisual;
        // The print visual is sized to the unscaled page, independent of preview zoom.
        _printVisual.Width = _pageWidth;
        _printVisual.Height = _pageHeight;
    }

    public Image? PrintVisual => _printVisual;

    /// <summary>
    /// Recalculate zoom when viewport changes (for Fit modes).
    /// </summary>
    public void UpdateViewport(double width, double height)
    {
        _viewportWidth = width;
        _viewportHeight = height;

        // Fit-to-page takes precedence if both flags are somehow set.
        if (_isFitPage)
        {
            FitToPage();
        }
        else if (_isFitWidth)
        {
            FitToWidth();
        }
    }

    private void ApplyZoom(double zoom)
    {
        // Example: 4.5 × 1.25 = 5.625 is clamped to 5.0.
        zoom = Math.Max(0.1, Math.Min(5.0, zoom));
        // The field is written directly and Zoom notified by hand so the image size and text are
        // recomputed even when the factor is unchanged, e.g. after the page dimensions change.
        _zoom = zoom;
        ImageWidth = _pageWidth * zoom;
        ImageHeight = _pageHeight * zoom;
        OnPropertyChanged(nameof(Zoom));
        UpdateZoomDisplay();
    }

    private void UpdateZoomDisplay()
    {
        // Writes the backing field rather than the setter so ApplyZoomFromText does not re-enter
        // and clear the fit modes; the "0" format rounds, so 0.8 shows "80%".
        _zoomPercentText = $"{_zoom * 100:0}%";
        OnPropertyChanged(nameof(ZoomPercentText));
    }

    private void ApplyZoomFromText(string text)
    {
        // Parses with the current culture after stripping trailing percent signs; zero or negative
        // values are ignored, and 900 is clamped to 5.0 and shown as "500%".
        if (double.TryParse(text.TrimEnd('%'), out var percent) && percent > 0)
        {
            // Fields plus manual notifications clear the flags without running the setters' fit
            // logic.
            _isFitPage = false;
            _isFitWidth = false;
            OnPropertyChanged(nameof(IsFitPage));
            OnPropertyChanged(nameof(IsFitWidth));
            ApplyZoom(percent / 100.0);
        }
    }

    private void FitToPage()
    {
        if (_viewportWidth <= 0 || _viewportHeight <= 0) return;
        // A 40 px margin is left around the page. Example: viewport 840×640, page 800×1000 gives
        // scaleX 1.0, scaleY 0.6, so zoom 0.6 and image 480×600.
        double margin = 40;
        var scaleX = (_viewportWidth - margin) / _pageWidth;
        var scaleY = (_viewportHeight - margin) / _pageHeight;
        ApplyZoom(Math.Min(scaleX, scaleY));
    }

    private void FitToWidth()
    {
        // Only the viewport width matters in this mode, so a zero height does not block it.
        if (_viewportWidth <= 0) return;
        double margin = 40;
        ApplyZoom((_viewportWidth - margin) / _pageWidth);
    }

    private void OnZoomIn()
    {
        _isFitPage = false;
        _isFitWidth = false;
        OnPropertyChanged(nameof(IsFitPage));
        OnPropertyChanged(nameof(IsFitWidth));
        // 1.25 and 0.8 are reciprocals, so zooming in then out returns to the same factor unless
        // clamping intervened.
        ApplyZoom(_zoom * 1.25);
    }

    private void OnZoomOut()
    {
        _isFitPage = false;
        _isFitWidth = false;
        OnPropertyChanged(nameof(IsFitPage));
        OnPropertyChanged(nameof(IsFitWidth));
        ApplyZoom(_zoom * 0.8);
    }

    /// <summary>
    /// Without an injected print action the command is a no-op.
    /// </summary>
    private async void OnPrint()
    {
        if (_printAction != null)
        {
            await _printAction();
        }
    }

    private async Task OnPageSettings()
    {
        if (_reRenderAction == null) return;

        // The only page setting handled is toggling orientation; the callback renders the page for
        // the opposite orientation and returns its bitmap and size.
        bool newLandscape = !_isLandscape;
        var (newBitmap, newWidth, newHeight) = await _reRenderAction(newLandscape);

        // State is replaced only after the re-render completes, so a failed render leaves the old
        // page shown.
        PageBitmap = newBitmap;
        _pageWidth = newWidth;
        _pageHeight = newHeight;
        IsLandscape = newLandscape;

        // Update print visual if set
        if (_printVisual != null)
        {
            _printVisual.Width = newWidth;
            _printVisual.Height = newHeight;
        }

        // Re-apply zoom mode
        if (_isFitPage) FitToPage();
        else if (_isFitWidth) FitToWidth();
        else ApplyZoom(_zoom);
    }
}
