/*
 * Names the two ways an import error log file name is chosen, with display text and parsing by
 * member name.
 */
using System;

namespace EVRALIX.Project.Tests.Results
{
    public enum ErrorLogFilenameType
    {
        DefaultFilename,
        DerivedFromImportFilename
    }

    public static class ErrorLogFilenameTypeExtensions
    {
        public static string ToDisplayValue(this ErrorLogFilenameType value)
        {
            // Values outside the enum, such as a cast integer, also show as "Default Filename".
            return value switch
            {
                ErrorLogFilenameType.DefaultFilename => "Default Filename",
                ErrorLogFilenameType.DerivedFromImportFilename => "Derived From Import Filename",
                _ => "Default Filename",
            };
        }
        //return an enum from its name
        public static ErrorLogFilenameType ParseValue(string value)
        {
            // The match is on the exact, case-sensitive member name, not the display text, so
            // "Default Filename" or any unknown string yields DefaultFilename.
            foreach (var val in Enum.GetValues(typeof(ErrorLogFilenameType)))
            {
                if (val.ToString() == value)
                {
                    return (ErrorLogFilenameType)val;
                }
            }
            return ErrorLogFilenameType.DefaultFilename;
        }
    }
}
