namespace EVRALIX.Project
{
    /// <summary>
    /// Position of the logo (top left or top right).
    /// </summary>
    public enum LogoPosition { TopLeft, TopRight };
}
