namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// Enum for section starts.
    /// </summary>
    public enum SectionStart
    {
        /// Continues the new section on the same page as the text preceding the section break.
        SectionContinuous = 0,
        /// Starts the new section at the top of the next column.
        SectionNewColumn = 1,
        /// Starts the new section on the next page.
        SectionNewPage = 2,
        /// Starts the new section on the next even-numbered page. If the section break falls on an even-numbered page,
        ///  Microsoft Word 2007 leaves the next odd-numbered page blank.
        SectionEvenPage = 3,
        /// Starts the new section on the next odd-numbered page. If the section break falls on an odd-numbered page,
        ///  Word leaves the next even-numbered page blank.
        SectionOddPage = 4,
    }
}
