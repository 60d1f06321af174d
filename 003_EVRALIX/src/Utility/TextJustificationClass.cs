namespace EVRALIX.Utility
{
    /// <summary>
    /// Reads a TextJustification back from the text ToXmlString stores.
    /// </summary>
    public static class TextJustificationClass
    {
        /// <summary>
        /// Unmatched text gives Left.
        /// </summary>
        public static TextJustification ParseString(string val)
        {
            TextJustification result = TextJustification.Left;
            TryParseString(val, ref result);
            return result;
        }

        /// <summary>
        /// Sets result and returns true when the text matches a member's stored text exactly;
        /// otherwise leaves result as it was.
        /// </summary>
        public static bool TryParseString(string val, ref TextJustification result)
        {
            foreach (TextJustification justification in Enum.GetValues<TextJustification>())
            {
                if (justification.ToXmlString().Equals(val))
                {
                    result = justification;
                    return true;
                }
            }
            return false;
        }
    }
}
