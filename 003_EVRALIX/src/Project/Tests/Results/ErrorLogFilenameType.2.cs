/*
 * Error log naming: a default name or one from the import file.
 */
namespace EVRALIX.Project.Tests.Results
{
    public enum ErrorLogFilenameType
    {
        DefaultFilename,
        DerivedFromImportFilename,
    }
}
