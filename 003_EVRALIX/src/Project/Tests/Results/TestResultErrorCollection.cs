using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Collection of <see cref="TestResultError"/>s
    /// </summary>
    public class TestResultErrorCollection
    {
        private List<TestResultError> _list;

        /// <summary>
        /// Create a new instance
        /// </summary>
        public TestResultErrorCollection()
        {
            _list = new List<TestResultError>();
        }

        /// <summary>
        /// Add a new error to the collection
        /// </summary>
        /// <param name="errorType">Type of error</param>
        /// <param name="lineNumber">Line number error occurred</param>
        /// <param name="characterNumber">Character number error occurred</param>
        /// <param name="detail">Specific description of error</param>
        /// <param name="action">General description of error</param>
        public void AddError(TestResultErrorType errorType, int lineNumber, int characterNumber, string detail, string action)
        {
            // The action argument becomes the error's Description.
            TestResultError error = new TestResultError(errorType, lineNumber, characterNumber, detail, action);
            _list.Add(error);
        }

        /// <summary>
        /// Save error log to the specified location.
        /// </summary>
        /// <param name="path">File to store report</param>
        public void SaveErrorLog(string path)
        {
            // Create the report
            StringBuilder sb = new StringBuilder();
            // One line per error in insertion order; an empty collection yields an empty report.
            foreach (TestResultError currentError in _list)
            {
                sb.AppendLine($"TYPE: {currentError.ErrorType.ToString()}; LINE: {currentError.LineNumber};POS: {currentError.CharNumber}; DETAIL: {currentError.Detail}; DESC: {currentError.Description}");
            }

            // Write to report
            if (File.Exists(path))
            {
                // Existing logs are appended to, never overwritten, so repeated runs accumulate
                // entries.
                File.AppendAllText(path, sb.ToString(), Encoding.UTF8);
            }
            else
            {
                // A missing file is created here; File.CreateText writes UTF-8, matching the
                // append branch.
                using (StreamWriter sw = File.CreateText(path))
                {
                    sw.Write(sb.ToString());
                }
            }
        }
    }
    public static class TestResultErrorTypeClass
    {
        public static string ToString(this TestResultErrorType error)
        {
            switch (error)
            {
                // Any value outside the named cases falls through to the Unknown text.
                default:
                case TestResultErrorType.Unknown: return "Unknown";
                case TestResultErrorType.UnrecognizedValue: return "Unrecognized Value";
                case TestResultErrorType.UnsupportedValue: return "Unsupported Value";
                case TestResultErrorType.MatchError: return "Match Error";
            }
        }
    }
}
