/*
 * Builds the license administration screen's list of licensed features from FlexNet, along with
 * this machine's identifiers and the license source path. The constructor stores the profile and
 * loads the path and identifiers, then fills Features through RefreshFeatures. Each of the two
 * filter toggles also reruns RefreshFeatures when it changes. A refresh clears the list, reads
 * each feature's configuration array by position into string columns, and decides whether the Days
 * Left and Seats Available columns are shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using EVRALIX.Utility;

namespace EVRALIX.Licensing.Views;

/// <summary>
/// One display row whose values are all strings; each starts as an empty string, so bindings never
/// receive null.
/// </summary>
public class LicenseFeatureRow
{
    public string Feature { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string Count { get; set; } = string.Empty;
    public string InUse { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public string StartDate { get; set; } = string.Empty;
    public string Expiration { get; set; } = string.Empty;
    public string DaysLeft { get; set; } = string.Empty;
    public string LicenseState { get; set; } = string.Empty;
    public string LicenseLocation { get; set; } = string.Empty;
}

public partial class LicenseAdminViewModel : ViewModelBase
{
    private readonly LicenseProfile _profile;
    public LicenseProfile Profile => _profile;
    public string AppFilterLabel => $"Display only {_profile.DisplayName} licenses.";

    [ObservableProperty] private bool _seatsAvailableVisible = true;
    [ObservableProperty] private bool _daysLeftVisible = true;
    [ObservableProperty] private string _hostId = string.Empty;
    [ObservableProperty] private string _diskSerialNumber = string.Empty;
    [ObservableProperty] private string _licensePath = string.Empty;
    [ObservableProperty] private bool _showAppLicensesOnly = true;

    [ObservableProperty] private bool _showAllLicenses;

    /// <summary>
    /// Turning this on clears ShowAllLicenses, whose own handler then refreshes as well, so one
    /// toggle can refresh twice. Turning it off leaves the other flag alone, so both can end up
    /// false.
    /// </summary>
    partial void OnShowAppLicensesOnlyChanged(bool value)
    {
        if (value) ShowAllLicenses = false;
        RefreshFeatures();
    }

    partial void OnShowAllLicensesChanged(bool value)
    {
        if (value) ShowAppLicensesOnly = false;
        RefreshFeatures();
    }

    public LicenseAdminViewModel(LicenseProfile profile)
    {
        _profile = profile ?? throw new ArgumentNullException(nameof(profile));
        LicensePath = LicenseSourceStore.LicenseSources;
        LoadMachineIdentifiers();
        RefreshFeatures();
    }

    private void LoadMachineIdentifiers()
    {
        HostId = MachineIdentity.GetHostId();
        DiskSerialNumber = MachineIdentity.GetDiskSerialNumber();
    }

    public ObservableCollection<LicenseFeatureRow> Features { get; } = new();

    public void RefreshFeatures()
    {
        Features.Clear();
        try
        {
            string[] features = global::FlexNet.Feature.GetFeatureList();
            // Both columns start hidden and are shown by the first row that needs them. They stay
            // hidden when no rows are added or the read fails.
            DaysLeftVisible = false;
            SeatsAvailableVisible = false;
            foreach (var item in features)
            {
                if (string.IsNullOrWhiteSpace(item)) continue;
                // Only ShowAppLicensesOnly filters the list. ShowAllLicenses has an effect only by
                // clearing it.
                if (ShowAppLicensesOnly && !_profile.IsAppFeature(item)) continue;
                string[] cfg = global::FlexNet.Feature.GetFeatureConfiguration(item);
                // Configuration positions 1 to 8 and 10 become columns, while 0 and 9 are not
                // read. Positions 5 and 6 are read twice: once as shown dates and once to work out
                // the state.
                var row = new LicenseFeatureRow
                {
                    Feature = item,
                    Version = SafeGet(cfg, 1),
                    Count = SafeGet(cfg, 2),
                    InUse = SafeGet(cfg, 3),
                    Type = SafeGet(cfg, 4),
                    StartDate = SafeGet(cfg, 5),
                    Expiration = SafeGet(cfg, 6),
                    DaysLeft = SafeGet(cfg, 7),
                    LicenseState = GetLicenseStateText(SafeGet(cfg, 8), SafeGet(cfg, 5), SafeGet(cfg, 6)),
                    LicenseLocation = SafeGet(cfg, 10)
                };
                // A single row whose expiration is anything but "Permanent", including an empty
                // one, is enough to show Days Left for the whole list.
                if (!DaysLeftVisible && row.Expiration != "Permanent")
                {
                    DaysLeftVisible = true;
                }
                if (!SeatsAvailableVisible && row.Count != "--")
                {
                    SeatsAvailableVisible = true;
                }
                Features.Add(row);
            }
        }
        catch (Exception ex)
        {
            // Any failure is logged rather than thrown, and rows added before the failure stay in
            // the list.
            ErrorLog.Report(ex, "Loading FlexNET feature list");
        }
    }

    /// <summary>
    /// The checks run in order: a blank state with a "Permanent" expiration gives "Available"; an
    /// expiration before today gives "Expired" even when a state is present; a start after today
    /// gives "Not Yet Active". Dates that fail invariant-culture parsing skip their checks.
    /// </summary>
    private static string GetLicenseStateText(string state, string startDate, string expiration)
    {
        if (string.IsNullOrWhiteSpace(state) && expiration == "Permanent")
            return "Available";

        if (!string.IsNullOrWhiteSpace(expiration) && DateTime.TryParse(expiration, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime expirationValue) && expirationValue < DateTime.Today)
            return "Expired";

        if (!string.IsNullOrWhiteSpace(startDate) && DateTime.TryParse(startDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime startValue) && startValue > DateTime.Today)
            return "Not Yet Active";

        if (!string.IsNullOrWhiteSpace(state))
            return state;

        return "Unknown";
    }

    /// <summary>
    /// Returns an empty string for a null array, an index out of range or a null element; for
    /// example, a five-element array gives "" for index 8.
    /// </summary>
    private static string SafeGet(string[] array, int index)
    {
        if (array != null && index >= 0 && index < array.Length)
        {
            return array[index] ?? string.Empty;
        }
        return string.Empty;
    }
}
