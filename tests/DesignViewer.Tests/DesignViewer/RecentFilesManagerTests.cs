using DesignViewer.Services;
using EVRALIX.Settings;
using Xunit;

namespace DesignViewer.Tests.DesignViewer;

/// <summary>
/// A new account has no ~/.config yet; HOME points at a fresh empty folder and XDG_CONFIG_HOME is
/// unset, so the configuration folder is HOME/.config.
/// </summary>
public sealed class RecentFilesManagerTests : IDisposable
{
    private readonly string _home = Path.Combine(Path.GetTempPath(), "home-" + Guid.NewGuid().ToString("N"));
    private readonly string _oldHome = Environment.GetEnvironmentVariable("HOME");
    private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    public RecentFilesManagerTests()
    {
        Directory.CreateDirectory(_home);
        Environment.SetEnvironmentVariable("HOME", _home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("HOME", _oldHome);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
        Directory.Delete(_home, true);
    }

    [Fact]
    public void RecentDesignsAreReadBackWhenTheConfigurationFolderDidNotExist()
    {
        string design = Path.Combine(_home, "Pump.pd");
        File.WriteAllText(design, "");

        // Checked first, so that without the folder the settings are not written to the working folder.
        Assert.StartsWith(Path.Combine(_home, ".config"), AppSettings.SettingsFilename);
        new RecentFilesManager().UpdateRecentFileList(design);
        var manager = new RecentFilesManager();
        manager.Load();

        Assert.Equal(design, Assert.Single(manager.RecentFileEntries).FullPath);
    }
}
