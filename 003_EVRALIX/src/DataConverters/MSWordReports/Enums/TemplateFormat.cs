namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// The format of the formatted text.
    /// </summary>
    public enum TemplateFormat
    {
        /// <summary>
        /// FormattedText is 0 and is the default. ListItem and TableRow format the text as one list
        /// entry or one table row.
        /// </summary>
        FormattedText,
        ListItem,
        TableRow
    }
}
