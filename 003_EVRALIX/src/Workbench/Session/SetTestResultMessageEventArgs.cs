namespace EVRALIX.Workbench.Session
{
    using System;

    /// <summary>
    /// Set test result event arguments
    /// </summary>
    public class SetTestResultMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetTestResultMessageEventArgs"/> class.
        /// </summary>
        /// <param name="result">The test result</param>
        /// <param name="testID">The test ID</param>
        /// <param name="failureOutcomeID">The failure outcome ID</param>
        public SetTestResultMessageEventArgs(string result, int testID, string failureOutcomeID)
        {
            this.Result = result;
            this.TestID = testID;
            // A null failure outcome is stored as an empty string, so handlers can read
            // FailureOutcomeID without a null check.
            this.FailureOutcomeID = failureOutcomeID ?? string.Empty;
        }

        /// <summary>
        /// Gets the test result
        /// </summary>
        public string Result { get; private set; }

        /// <summary>
        /// Gets the ID of the test 
        /// </summary>
        public int TestID { get; private set; }

        /// <summary>
        /// Gets the failure outcome ID 
        /// </summary>
        public string FailureOutcomeID { get; private set; }
    }
}
