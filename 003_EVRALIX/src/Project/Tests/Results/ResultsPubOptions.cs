namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Public Options - Flags to indicate whether to include optional elements into result files.
    /// </summary>
    public class ResultsPubOptions
    {
        /// <summary>
        /// Each flag chooses whether one optional element is written to result files; all three are
        /// settable after construction.
        /// </summary>
        public bool IncludeUUT { get; set; }
        public bool IncludeTestLimits { get; set; }
        public bool IncludeResultsBy { get; set; }

        public ResultsPubOptions(bool includeUUT, bool includeTestLimits, bool includeResultsBy)
        {
            IncludeUUT = includeUUT;
            IncludeTestLimits = includeTestLimits;
            IncludeResultsBy = includeResultsBy;
        }
    }
}
