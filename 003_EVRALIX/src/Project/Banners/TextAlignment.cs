namespace EVRALIX.Project.Banners
{
    /// <summary>
    /// Enum for the text alignment in the banner.
    /// </summary>
    public enum TextAlignment
    {
        /// <summary>
        /// Left is 0, so it is the default alignment.
        /// </summary>
        Left, Right, Center, Justify
    }
}
