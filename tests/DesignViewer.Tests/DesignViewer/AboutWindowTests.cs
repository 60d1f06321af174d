using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using DesignViewer.Views;
using EVRALIX.Licensing;
using EVRALIX.Licensing.Views;
using EVRALIX.Utility;
using Xunit;

namespace DesignViewer.Tests.DesignViewer;

/// <summary>
/// This machine has no licensing engine (no FlexNet library, no licence component), so applying a
/// licence source must end in a refusal that is logged, not in an exception.
/// </summary>
public sealed class AboutWindowTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "about-" + Guid.NewGuid().ToString("N"));
    private readonly string _oldStoreFile = LicenseSourceStore.StoreFile;
    private readonly string _oldLogFile = ErrorLog.LogFile;

    public AboutWindowTests()
    {
        LicenseSourceStore.StoreFile = Path.Combine(_folder, "LicenseSources.txt");
        ErrorLog.LogFile = Path.Combine(_folder, "error.log");
    }

    public void Dispose()
    {
        LicenseSourceStore.StoreFile = _oldStoreFile;
        ErrorLog.LogFile = _oldLogFile;
        if (Directory.Exists(_folder))
            Directory.Delete(_folder, true);
    }

    [AvaloniaFact]
    public void SelectingALicenseSourceKeepsItAndStaysUnlicensedWhenTheEngineIsMissing()
    {
        var about = new AboutWindow(null, new EDVLicenseManager());
        about.Show();

        about.FindControl<Button>("SelectLicense")!.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        var dialog = about.OwnedWindows.OfType<SelectLicenseSourcesDialog>().Single();
        ((SelectLicenseSourcesViewModel)dialog.DataContext!).Sources = "27000@localhost";
        dialog.Close(true);
        // An exception from the async handler would be rethrown here.
        Dispatcher.UIThread.RunJobs();

        Assert.Equal("Unlicensed", about.FindControl<TextBlock>("RedlineValue")!.Text);
        Assert.Equal("27000@localhost", LicenseSourceStore.LicenseSources);
        Assert.Contains("Redline licence", File.ReadAllText(ErrorLog.LogFile));
        about.Close();
    }
}
