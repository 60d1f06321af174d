namespace EVRALIX.Utility
{
    /// <summary>
    /// Date and time values with a special meaning.
    /// </summary>
    public static class DateTimeEx
    {
        /// <summary>
        /// The value of a date and time that has not been set.
        /// </summary>
        public static readonly DateTime Empty = DateTime.MinValue;
    }
}
