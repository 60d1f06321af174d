/*
 * Holds the settings for logging errors while test results are imported, and builds them from the
 * Options section of the workbench user settings.
 */
using EVRALIX.Settings;

namespace EVRALIX.Project.Tests.Results
{
    public class ImportErrorOptions
    {
        /// <summary>
        /// The values are stored as given, with no checks, so the location and the file name may be
        /// empty.
        /// </summary>
        public ImportErrorOptions(bool logErrors, ErrorLogFilenameType filenameType, string location, string defaultFilename)
        {
            LogErrors = logErrors;
            LogFilenameType = filenameType;
            LogLocation = location;
            DefaultLogFileName = defaultFilename;
        }

        public bool LogErrors { get; set; }

        public ErrorLogFilenameType LogFilenameType { get; set; }

        public string LogLocation { get; set; }

        public string DefaultLogFileName { get; set; }


        //"LogTestResultsImportErrors", bool.FalseString
        //"TestResultsImportErrorFilenameType", "DefaultFilename"
        //"TestResultsImportErrorLogLocation", string.Empty
        //"TestResultsImportErrorLogDefaultFilename", "ImportErrors.log"
        public static ImportErrorOptions GetWorkbenchLogOptions()
        {
            //load 'things' from user config
            bool logErrors;
            // A missing key defaults to "False", and a stored value that bool.TryParse cannot
            // read, such as "yes", also gives false.
            if (!bool.TryParse(AppSettings.ReadWorkbenchKey("Options", "LogTestResultsImportErrors", bool.FalseString), out logErrors))
            {
                logErrors = false;
            }
            // Parsing is by exact member name, so an unrecognised stored value falls back to
            // DefaultFilename.
            ErrorLogFilenameType logFileNameType = ErrorLogFilenameTypeExtensions.ParseValue(AppSettings.ReadWorkbenchKey("Options", "TestResultsImportErrorFilenameType", "DefaultFilename"));

            // The location defaults to empty when the key is absent, and the log file name
            // defaults to ImportErrors.log.
            string logFileLocation = AppSettings.ReadWorkbenchKey("Options", "TestResultsImportErrorLogLocation", string.Empty);
            string logFileDefaultFileName = AppSettings.ReadWorkbenchKey("Options", "TestResultsImportErrorLogDefaultFilename", "ImportErrors.log");

            return new ImportErrorOptions(logErrors, logFileNameType, logFileLocation, logFileDefaultFileName);
        }

    }
}
