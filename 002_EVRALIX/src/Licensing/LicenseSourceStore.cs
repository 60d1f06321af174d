using System;
using System.IO;

namespace EVRALIX.Licensing
{
    /// <summary>
    /// Keeps the user's licence source setting (licence file paths and/or port@host entries, as
    /// FlexNet takes them) between sessions, in LicenseSources.txt in the user's local application
    /// data folder. Empty means FlexNet's default lookup.
    /// </summary>
    public static class LicenseSourceStore
    {
        public static string StoreFile { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "EVRALIX", "LicenseSources.txt");

        /// <summary>
        /// Reads the stored sources (empty when none are stored or the file cannot be read);
        /// setting stores them, and setting null or blank text removes the setting.
        /// </summary>
        public static string LicenseSources
        {
            get
            {
                try
                {
                    return File.Exists(StoreFile) ? File.ReadAllText(StoreFile).Trim() : string.Empty;
                }
                catch (IOException) { return string.Empty; }
                catch (UnauthorizedAccessException) { return string.Empty; }
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    if (File.Exists(StoreFile))
                        File.Delete(StoreFile);
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(StoreFile));
                File.WriteAllText(StoreFile, value.Trim());
            }
        }
    }
}
