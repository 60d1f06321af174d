namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// Enum for page orientation.
    /// </summary>
    public enum PageOrientation
    {
        /// <summary>
        /// Portrait is 0, so it is the default orientation.
        /// </summary>
        Portrait,
        Landscape,
    }
}
