using System.IO;

namespace DesignViewer.Services;

/// <summary>
/// One entry of the recent files list: the file's absolute path and its name.
/// </summary>
public class RecentFile
{
    public RecentFile(string path)
    {
        AbsolutePath = Path.GetFullPath(path);
    }

    public string AbsolutePath { get; }

    public string FileName => Path.GetFileName(AbsolutePath);

    /// <summary>Checked on each read, so a file removed since the list was saved reads false.</summary>
    public bool Exists => File.Exists(AbsolutePath);
}
