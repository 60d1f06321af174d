namespace EVRALIX.Project
{
    /// <summary>
    /// Enum identifying when should test results be loaded.
    /// </summary>
    public enum StartupType
    {
        /// <summary>
        /// Test results should not be loaded on startup.
        /// </summary>
        None,

        /// <summary>
        /// Most recent documented test results should be loaded on startup.
        /// </summary>
        UseLast,

        /// <summary>
        /// Specified/saved project test results should be loaded on startup.
        /// </summary>
        UseSpecified
    }
}
