namespace EVRALIX.Project
{
    /// <summary>
    /// Position of the restrictions (top or bottom).
    /// </summary>
    public enum RestrictionsPosition { Top, Bottom };
}
