/*
 * Exposes the redline publisher and version details as static properties. Each property reads or
 * writes one key in the Redlines section of the application settings through AppSettings on every
 * access, with no cached copy.
 */
using EVRALIX.Settings;

namespace DesignViewer.Commenting;
public static class RedlineOptions
{
    /// <summary>
    /// Each key name matches its property name, and every getter except VersionRevision defaults to
    /// an empty string.
    /// </summary>
    public static string PublisherName
    {
        get => AppSettings.ReadEDVKey("Redlines", "PublisherName", string.Empty, false);
        // The setter passes the value to AppSettings.WriteEDVKey under the same section and key
        // the getter reads.
        set => AppSettings.WriteEDVKey("Redlines", "PublisherName", value);
    }
    public static string PublisherDescription
    {
        get => AppSettings.ReadEDVKey("Redlines", "PublisherDescription", string.Empty, false);
        set => AppSettings.WriteEDVKey("Redlines", "PublisherDescription", value);
    }
    public static string PublisherLocation
    {
        get => AppSettings.ReadEDVKey("Redlines", "PublisherLocation", string.Empty, false);
        set => AppSettings.WriteEDVKey("Redlines", "PublisherLocation", value);
    }
    public static string PublisherContact
    {
        get => AppSettings.ReadEDVKey("Redlines", "PublisherContact", string.Empty, false);
        set => AppSettings.WriteEDVKey("Redlines", "PublisherContact", value);
    }
    public static string VersionRevision
    {
        // An unset revision reads as "1.0".
        get => AppSettings.ReadEDVKey("Redlines", "VersionRevision", "1.0", false);
        set => AppSettings.WriteEDVKey("Redlines", "VersionRevision", value);
    }
    public static string VersionPurpose
    {
        get => AppSettings.ReadEDVKey("Redlines", "VersionPurpose", string.Empty, false);
        set => AppSettings.WriteEDVKey("Redlines", "VersionPurpose", value);
    }
    public static string VersionHistory
    {
        get => AppSettings.ReadEDVKey("Redlines", "VersionHistory", string.Empty, false);
        set => AppSettings.WriteEDVKey("Redlines", "VersionHistory", value);
    }
}
