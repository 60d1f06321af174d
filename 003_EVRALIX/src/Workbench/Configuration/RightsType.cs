namespace EVRALIX.Workbench.Configuration
{
    /// <summary>
    /// Unknown is the zero value, and the other members follow the order of the rights number
    /// ranges.
    /// </summary>
    public enum RightsType
    {
        /// <summary>
        /// Unknown rights type.
        /// </summary>
        Unknown,
        Project,
        Menu,
        Toolbar,
        View,
        Panel,
        Database,
    }
}
