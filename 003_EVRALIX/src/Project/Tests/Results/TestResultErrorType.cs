/*
 * Kinds of test result error; Unknown, first, is the zero default.
 */
namespace EVRALIX.Project.Tests.Results
{
    public enum TestResultErrorType
    {
        Unknown,
        UnrecognizedValue,
        UnsupportedValue,
        MatchError,
    }
}
