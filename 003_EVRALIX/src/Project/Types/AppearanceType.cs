namespace EVRALIX.Project.Types
{
    /// <summary>
    /// Both nets and objects can have their appearance controlled.
    /// </summary>
    public enum AppearanceType
    {
        /// <summary>
        /// The member names are misspelled, but they must be kept as written for callers.
        /// </summary>
        ObjectAppearnce = 0,
        NetAppearance = 1,
        PortAppearnce = 2,
    }
}
