/*
 * Keeps a most-recent-first list of file paths, stored as numbered settings values "File 1" to
 * "File N" under the "Recent Files" subkey. Load reads them and UpdateRecentFileList reorders,
 * trims and writes them back; both rebuild RecentFileEntries, the bindable menu list.
 * GetFilePathAt drops an entry whose file is gone and saves that removal.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EVRALIX.Settings;
using EVRALIX.Utility;

namespace DesignViewer.Services;

public class RecentFilesManager
{
    private const string SettingsSubkey = "Recent Files";
    private const string FileValuePrefix = "File";
    private const int DefaultMaxFiles = 10;

    private readonly int _maxFiles;
    private readonly List<RecentFile> _recentFiles;

    public RecentFilesManager(int maxFiles = DefaultMaxFiles)
    {
        _maxFiles = maxFiles;
        _recentFiles = new List<RecentFile>();
        RecentFileEntries = new ObservableCollection<RecentFileEntry>();
    }

    public ObservableCollection<RecentFileEntry> RecentFileEntries { get; }

    public event System.EventHandler? RecentFilesChanged;

    public void Load()
    {
        _recentFiles.Clear();

        // Each slot is read on its own, so a blank or skipped slot does not end the loop.
        for (int i = 0; i < _maxFiles; i++)
        {
            string key = $"{FileValuePrefix} {i + 1}";
            string path = AppSettings.ReadEDVKey(SettingsSubkey, key);
            if (string.IsNullOrWhiteSpace(path))
                continue;

            var rf = new RecentFile(path);
            if (rf.Exists)
                _recentFiles.Add(rf);
        }

        RebuildEntries();
    }

    public void UpdateRecentFileList(string? filename = null)
    {
        if (!string.IsNullOrWhiteSpace(filename))
        {
            // The new path goes first, then the first later entry with the same absolute path
            // (compared case-insensitively) is removed, so reopening a file moves it to the top
            // instead of duplicating it.
            _recentFiles.Insert(0, new RecentFile(filename));
            for (int i = 1; i < _recentFiles.Count; i++)
            {
                if (string.Equals(_recentFiles[i].AbsolutePath, _recentFiles[0].AbsolutePath, System.StringComparison.OrdinalIgnoreCase))
                {
                    _recentFiles.RemoveAt(i);
                    break;
                }
            }
        }

        while (_recentFiles.Count > _maxFiles)
            _recentFiles.RemoveAt(_recentFiles.Count - 1);

        // Every slot up to _maxFiles is written, blank when unused, so values left from a longer
        // earlier list are cleared.
        for (int i = 0; i < _maxFiles; i++)
        {
            string path = i < _recentFiles.Count ? _recentFiles[i].AbsolutePath : string.Empty;
            string key = $"{FileValuePrefix} {i + 1}";
            AppSettings.WriteEDVKey(SettingsSubkey, key, path);
        }

        RebuildEntries();
        RecentFilesChanged?.Invoke(this, System.EventArgs.Empty);
    }

    public string? GetFilePathAt(int index)
    {
        if (index < 0 || index >= _recentFiles.Count)
            return null;

        var rf = _recentFiles[index];
        if (!System.IO.File.Exists(rf.AbsolutePath))
        {
            _recentFiles.RemoveAt(index);
            // With no filename this only trims, rewrites the settings and raises
            // RecentFilesChanged.
            UpdateRecentFileList();
            return null;
        }

        return rf.AbsolutePath;
    }

    private void RebuildEntries()
    {
        RecentFileEntries.Clear();
        for (int i = 0; i < _recentFiles.Count; i++)
        {
            var rf = _recentFiles[i];
            if (string.IsNullOrWhiteSpace(rf.AbsolutePath))
                continue;

            // Index keeps the position in _recentFiles, so a chosen entry maps back through
            // GetFilePathAt, and "&1" marks an access key.
            RecentFileEntries.Add(new RecentFileEntry
            {
                Index = i,
                DisplayName = $"&{i + 1} {System.IO.Path.GetFileNameWithoutExtension(rf.FileName)}",
                FullPath = rf.AbsolutePath
            });
        }
    }
}

public class RecentFileEntry
{
    public int Index { get; set; }
    public string DisplayName { get; set; } = string.Empty;
    public string FullPath { get; set; } = string.Empty;
    /// <summary>
    /// Strips the access-key marker, so "&amp;2 Report" shows as "2 Report".
    /// </summary>
    public string DisplayText => DisplayName.Replace("&", "");
}
