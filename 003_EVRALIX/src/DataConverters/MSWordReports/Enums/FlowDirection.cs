namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// Direction for the text out (left to right, or right to left).
    /// </summary>
    public enum FlowDirection
    {
        /// <summary>
        /// LeftToRight is 0, so it is the default direction.
        /// </summary>
        LeftToRight,
        RightToLeft
    }
}
