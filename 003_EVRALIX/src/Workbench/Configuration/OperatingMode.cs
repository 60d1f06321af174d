namespace EVRALIX.Workbench.Configuration
{
    /// <summary>
    /// None is the first member, so it is the zero value, and an unset field or a default instance
    /// reads as None.
    /// </summary>
    public enum OperatingMode
    {
        /// <summary>
        /// Not set yet.
        /// </summary>
        None,
        /// <summary>
        /// Interactive.
        /// </summary>
        Interactive,
        /// <summary>
        /// Guided.
        /// </summary>
        Guided,
        /// <summary>
        /// Monitor.
        /// </summary>
        Monitor,
        /// <summary>
        /// User defined.
        /// </summary>
        Custom,
    }
}
