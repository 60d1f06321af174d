using System.Diagnostics;

namespace EVRALIX.Utility
{
    /// <summary>
    /// Opens documents in the program the system associates with them.
    /// </summary>
    public static class PdfLauncher
    {
        public static void OpenFile(string fileName)
        {
            Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
        }

        /// <summary>
        /// Opens a PDF; a page number as the topic is passed on as the "#page=" part of the
        /// file's URI, which PDF viewers follow. Any other topic opens the document at its start.
        /// </summary>
        public static void OpenPdf(string fileName, string pageTopic)
        {
            if (int.TryParse(pageTopic, out int page) && page > 0)
            {
                OpenFile(new Uri(Path.GetFullPath(fileName)).AbsoluteUri + "#page=" + page);
                return;
            }
            OpenFile(fileName);
        }
    }
}
