namespace EVRALIX.Utility
{
    /// <summary>
    /// File name checks and folder creation for saving and moving files.
    /// </summary>
    public static class FileUtil
    {
        private static readonly char[] InvalidPathChars = { '<', '>', '"', '|', '?', '*' };

        /// <summary>
        /// True when the path is usable as a file path on Windows as well: not blank, no control
        /// characters or &lt; &gt; " | ? *, and a colon only after a drive letter ("C:\...").
        /// </summary>
        public static bool IsValidWindowsPath(this string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;
            if (path.IndexOfAny(InvalidPathChars) >= 0 || path.Any(ch => ch < 32))
                return false;
            int colon = path.LastIndexOf(':');
            if (colon >= 0 && (colon != 1 || !char.IsAsciiLetter(path[0])))
                return false;
            return !string.IsNullOrWhiteSpace(Path.GetFileName(path.TrimEnd('\\', '/')));
        }

        /// <summary>
        /// True when the text is an absolute URI, such as a full file path or a web address.
        /// </summary>
        public static bool IsValidURI(this string text)
        {
            return !string.IsNullOrWhiteSpace(text) && Uri.TryCreate(text, UriKind.Absolute, out _);
        }

        /// <summary>
        /// Creates the folder that files are to be put in, with any missing parents, unless it
        /// is already there.
        /// </summary>
        public static void CreateDirectoryForFileAsNeeded(string directory)
        {
            if (!string.IsNullOrWhiteSpace(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }
    }
}
