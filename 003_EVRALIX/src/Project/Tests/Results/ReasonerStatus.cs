namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Reasoning status that provides more details abount the outcome of a test.
    /// </summary>
    public enum ReasonerStatus : int
    {
        /// <summary>
        /// The test results has not determined the overly status for the reasoner.
        /// </summary>
        Undetermined = 0,

        /// <summary>
        /// The test results does not provide direct information to inform reasoning.
        /// </summary>
        Unknown = 1,

        /// <summary>
        /// The test results should be skipped as they are not meaningful.
        /// </summary>
        Skip = 2,

        /// <summary>
        /// The test results indicate that the unit-under-test is good from the test results that have been perform.
        /// </summary>
        Pass = 3,

        /// <summary>
        /// The test results indicate that the unit-under-test does not function from the test results that have been perform.
        /// </summary>
        Fail = 4,

        /// <summary>
        /// The results of the health monitor test performed while mission operation indicated the unit-under-test is good.
        /// </summary>
        Pass_HM = 5,

        /// <summary>
        /// The results of the health monitor test performed while mission operation indicated the unit-under-test does not function.
        /// </summary>
        Fail_HM = 6,

        /// <summary>
        /// The the test has indicated that the on-demand function is valid.
        /// </summary>
        Pass_OD = 7,

        /// <summary>
        /// The the test has indicated that the on-demand function is not valid.
        /// </summary>
        Fail_OD = 8,
    }
}
