/*
 * xUnit creates a new instance for each test, so the constructor and Dispose wrap every test. The
 * constructor points XDG_CONFIG_HOME at a new empty folder. Dispose restores the saved value and
 * deletes the folder with its contents.
 */
using DesignViewer.Commenting;
using EVRALIX.Settings;
using Xunit;

namespace DesignViewer.Tests.Workbench;

/// <summary>
/// The settings file lives under the user's configuration folder, which on Linux follows
/// XDG_CONFIG_HOME; each test points it at a fresh temporary folder.
/// </summary>
public sealed class AppSettingsTests : IDisposable
{
    private readonly string _configHome = Path.Combine(Path.GetTempPath(), "appsettings-" + Guid.NewGuid().ToString("N"));
    private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    public AppSettingsTests()
    {
        Directory.CreateDirectory(_configHome);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
        Directory.Delete(_configHome, true);
    }

    [Fact]
    public void RedlinePublisherIsReadBackFromTheSettingsFile()
    {
        // Setting the property is expected to write the file at once: the test reads the file back
        // without calling any save method.
        RedlineOptions.PublisherName = "Field Service";

        Assert.StartsWith(_configHome, AppSettings.SettingsFilename);
        Assert.Contains("Field Service", File.ReadAllText(AppSettings.SettingsFilename));
        Assert.Equal("Field Service", RedlineOptions.PublisherName);
    }

    [Fact]
    public void ReadWithoutCreateDefaultGivesTheDefaultAndStoresNothing()
    {
        // In a fresh folder the read yields the default 1.0, and the next check shows that a read
        // alone creates no settings file.
        Assert.Equal("1.0", RedlineOptions.VersionRevision);

        Assert.False(File.Exists(AppSettings.SettingsFilename));
    }
}
