namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// An enumerated type for the break type.
    /// </summary>
    public enum BreakType
    {
        /// <summary>
        /// Next page section break.
        /// </summary>
        wdSectionBreakNextPage = 2,

        /// <summary>
        /// Continuous section break.
        /// </summary>
        wdSectionBreakContinuous = 3,

        /// <summary>
        /// Even page section break.
        /// </summary>
        wdSectionBreakEvenPage = 4,

        /// <summary>
        /// Odd page section break.
        /// </summary>
        wdSectionBreakOddPage = 5,

        /// <summary>
        /// Line break.
        /// </summary>
        wdLineBreak = 6,

        /// <summary>
        /// Page break.
        /// </summary>
        wdPageBreak = 7,

        /// <summary>
        /// Column break.
        /// </summary>
        wdColumnBreak = 8,

        /// <summary>
        /// Left break clear.
        /// </summary>
        wdLineBreakClearLeft = 9,

        /// <summary>
        /// Right break clear.
        /// </summary>
        wdLineBreakClearRight = 10,

        /// <summary>
        /// Text wrapping break.
        /// </summary>
        wdTextWrappingBreak = 11
    }
}
