namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Holds a result from parsing the file.
    /// </summary>
    public class TestResultError
    {
        /// <summary>
        /// Error Type
        /// </summary>
        public TestResultErrorType ErrorType { get; set; }

        /// <summary>
        /// Line # the error occurred
        /// </summary>
        public int LineNumber { get; set; }

        /// <summary>
        /// Character # the error occurred
        /// </summary>
        public int CharNumber { get; set; }

        /// <summary>
        /// Details specific to the error
        /// </summary>
        public string Detail { get; set; }

        /// <summary>
        /// General description of the error
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Create a new instance
        /// </summary>
        /// <param name="errorType">Type of error</param>
        /// <param name="lineNumber">Line number error occurred</param>
        /// <param name="characterNumber">Character number error occurred</param>
        /// <param name="detail">Specific description of error</param>
        /// <param name="description">General description of error</param>
        public TestResultError(TestResultErrorType errorType, int lineNumber, int characterNumber, string detail, string description)
        {
            // Values are stored as given; no range or null checks are made on line, position or
            // text.
            ErrorType = errorType;
            LineNumber = lineNumber;
            CharNumber = characterNumber;
            Detail = detail;
            Description = description;
        }
    }
}
