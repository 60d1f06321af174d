namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// AlignVerticalTop is 0, so it is the default alignment.
    /// </summary>
    public enum VerticalAlignment
    {
        /// No vertical alignment is specified.
        AlignVerticalTop,
        /// Center aligns the text vertically.
        AlignVerticalCenter,
        /// Justifies the text vertically.
        AlignVerticalJustify,
        /// One line of text might be displayed at the bottom of the boundary.
        AlignVerticalBottom
    }
}
