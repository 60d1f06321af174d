namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// Enum containing page number formatting controls.
    /// </summary>
    public enum NumberingRule
    {
        /// Continue page numbering sequentially within each section
        RestartContinuous = 0,
        /// Re-start page numbering within each section
        RestartSection = 1,
        /// Re-start section number as page number (e.g. 3-5)
        RestartPage = 2
    }
}
