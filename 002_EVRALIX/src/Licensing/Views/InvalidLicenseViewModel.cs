/*
 * Holds the fixed, read-only details a license-failure view shows: product, version, status text
 * from a FLEX_ERROR code, support contacts and machine identifiers.
 */
using System;

namespace EVRALIX.Licensing.Views;

public class InvalidLicenseViewModel : ViewModelBase
{
    public InvalidLicenseViewModel(
        LicenseProfile profile,
        string version,
        FLEX_ERROR status,
        string hostId,
        string diskSerialNumber)
    {
        Profile = profile;
        Version = version;
        // LM_NOERROR shows as "Valid" and sets IsLicenseValid to true. Any other code shows its
        // ToDisplayString text and leaves IsLicenseValid false.
        LicenseStatusText = status == FLEX_ERROR.LM_NOERROR ? "Valid" : status.ToDisplayString();
        IsLicenseValid = status == FLEX_ERROR.LM_NOERROR;
        SupportEmail = "licensing@support.example";
        SupportPhone = "1 (555) 010-0199";
        HostId = hostId;
        DiskSerialNumber = diskSerialNumber;
    }

    public LicenseProfile Profile { get; }
    /// <summary>
    /// Read from Profile on each access instead of being stored.
    /// </summary>
    public string Product => Profile.DisplayName;
    public string Version { get; }
    public string LicenseStatusText { get; }
    public bool IsLicenseValid { get; }
    public string SupportEmail { get; }
    public string SupportPhone { get; }
    public string HostId { get; }
    public string DiskSerialNumber { get; }
}
