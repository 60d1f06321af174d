/*
 * Shows an about dialog with the assembly version, the database version and, when a design is
 * given, the export and publish tools recorded in it, plus the redline licence state. The second
 * constructor fills these fields and then refreshes the redline display. The licence button lets
 * the user pick licence sources, stores them and rechecks the redline licence, then refreshes the
 * display again. The redline options button is visible only while redline is licensed.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using DesignViewer.Commenting;
using DesignViewer.HelpResources;
using EVRALIX.Licensing;
using EVRALIX.Licensing.Views;
using EVRALIX.Project;
using EVRALIX.Utility;

namespace DesignViewer.Views;

public partial class AboutWindow : Window
{
    /// <summary>
    /// Null when the parameterless constructor is used or the caller passes none; the licence
    /// button then does nothing and redline shows as unlicensed.
    /// </summary>
    private EDVLicenseManager? _licenseManager;

    public AboutWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chains to the parameterless constructor so the controls exist before their text is set.
    /// </summary>
    public AboutWindow(ProjectData? design, EDVLicenseManager? licenseManager) : this()
    {
        _licenseManager = licenseManager;

        VersionValue.Text = AboutDesignViewer.AssemblyVersion;
        DatabaseVersionValue.Text = ProjectData.DatabaseVersion.ToString();

        // Without a design, the tool fields keep whatever the markup gives them.
        if (design is not null)
        {
            DesignToolValue.Text = design.Version.ExportTool.Name + " " + design.Version.ExportTool.Version;
            PublishingToolValue.Text = design.Version.PublishTool.Name + " " + design.Version.PublishTool.Version;
        }

        UpdateRedlineUI();
    }

    private void UpdateRedlineUI()
    {
        bool licensed = _licenseManager?.RedLineIsLicensed ?? false;
        RedlineValue.Text = licensed ? "Licensed" : "Unlicensed";
        RedlineOptions.IsVisible = licensed;
    }

    private async void OnSelectLicenseClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (_licenseManager is null) return;

        var sources = LicenseSourceStore.LicenseSources;
        var vm = new SelectLicenseSourcesViewModel(sources);
        var dialog = new SelectLicenseSourcesDialog { DataContext = vm };
        // Any result other than true, including null when the dialog is closed, leaves the stored
        // sources unchanged.
        var result = await dialog.ShowDialog<bool?>(this);

        if (result == true)
        {
            LicenseSourceStore.LicenseSources = vm.Sources;
            // The held license is cleared before the new check-out so the recheck goes through the
            // newly applied source. As at start, a licensing engine that cannot be loaded here is
            // logged and counts as a refusal; the UI refresh reports the result.
            try
            {
                LicenseManager.ApplyLicenseSource();
                _licenseManager.ClearLicense();
                FLEX_ERROR error = default;
                _licenseManager.CheckOutRedlineLicense(out error);
            }
            catch (Exception ex)
            {
                ErrorLog.Report(ex, "Redline licence check");
            }
            // Runs whether the check-out succeeded, failed or threw, so the label and button
            // follow the manager's current state.
            UpdateRedlineUI();
        }
    }

    private void OnRedlineOptionsClick(object? sender, RoutedEventArgs e)
    {
        new RedlineOptionsDialog().ShowDialog(this);
    }

    private void OnOkClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        Close();
    }
}
