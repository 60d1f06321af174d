using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EVRALIX.Project.Layout;
using SkiaSharp;

namespace DesignViewer.ViewModels;

/// <summary>
/// Print settings: the printer, page range, copies and collation. Printers are the CUPS
/// destinations that "lpstat -e" lists; printing sends the rendered page to "lp". Where the CUPS
/// client is missing the list stays empty and OK does nothing.
/// </summary>
public partial class PrintDialogViewModel : ViewModelBase
{
    /// <summary>Letter paper at 96 pixels per inch.</summary>
    private const double PageWidth = 816, PageHeight = 1056;

    private Action? _close;

    public ObservableCollection<PrinterItem> Printers { get; } = new();

    [ObservableProperty] private PrinterItem? _selectedPrinter;
    [ObservableProperty] private string _printerStatus = string.Empty;
    [ObservableProperty] private bool _printAll = true;
    [ObservableProperty] private bool _printPages;
    [ObservableProperty] private string _fromPage = "1";
    [ObservableProperty] private string _toPage = "1";
    [ObservableProperty] private decimal _copies = 1;
    [ObservableProperty] private bool _collate = true;

    /// <summary>True once OK closed the dialog with a printer chosen.</summary>
    public bool Accepted { get; private set; }

    public void SetCloseAction(Action close) => _close = close;

    public void LoadPrinters()
    {
        Printers.Clear();
        foreach (string line in RunCups("lpstat", "-e").Split('\n', StringSplitOptions.RemoveEmptyEntries))
            Printers.Add(new PrinterItem(line.Trim()));
        SelectedPrinter = Printers.Count > 0 ? Printers[0] : null;
        PrinterStatus = Printers.Count > 0 ? "Ready" : "No printers found";
    }

    [RelayCommand]
    private void Ok()
    {
        if (SelectedPrinter is null) return;
        Accepted = true;
        _close?.Invoke();
    }

    [RelayCommand]
    private void Cancel() => _close?.Invoke();

    /// <summary>
    /// Renders the layout onto one page, scaled to fit, and returns the preview whose Print sends
    /// it to the chosen printer.
    /// </summary>
    internal PrintPreviewDialogViewModel? CreatePreview(ViewLayout layout)
    {
        if (SelectedPrinter is null) return null;
        var (bitmap, width, height) = Render(layout, landscape: false);
        var preview = new PrintPreviewDialogViewModel(bitmap, width, height, isLandscape: false);
        preview.SetReRenderAction(landscape => Task.FromResult(Render(layout, landscape)));
        preview.SetPrintAction(() => PrintAsync(preview.PageBitmap));
        return preview;
    }

    private static (Bitmap Bitmap, double Width, double Height) Render(ViewLayout layout, bool landscape)
    {
        double width = landscape ? PageHeight : PageWidth, height = landscape ? PageWidth : PageHeight;
        using var surface = new SKBitmap((int)width, (int)height);
        using (var canvas = new SKCanvas(surface))
        {
            canvas.Clear(SKColors.White);
            SKSize size = layout.ViewSize;
            float ratio = size.Width > 0 && size.Height > 0
                ? (float)Math.Min(width / size.Width, height / size.Height) : 1f;
            layout.Paint(canvas, ratio, ratio);
        }
        using SKData png = surface.Encode(SKEncodedImageFormat.Png, 100);
        return (new Bitmap(png.AsStream()), width, height);
    }

    private async Task PrintAsync(Bitmap? page)
    {
        if (page is null || SelectedPrinter is null) return;
        string file = Path.Combine(Path.GetTempPath(), $"design-print-{Guid.NewGuid():N}.png");
        page.Save(file);
        string collate = Collate ? "-o collate=true" : "-o collate=false";
        await Task.Run(() => RunCups("lp", $"-d \"{SelectedPrinter.Name}\" -n {(int)Copies} {collate} \"{file}\""));
        File.Delete(file);
    }

    /// <summary>Runs a CUPS client command and returns its output; empty when it cannot run.</summary>
    private static string RunCups(string command, string arguments)
    {
        try
        {
            using Process? process = Process.Start(new ProcessStartInfo(command, arguments)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            });
            if (process is null) return string.Empty;
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
