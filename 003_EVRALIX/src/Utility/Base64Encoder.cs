namespace EVRALIX.Utility
{
    /// <summary>
    /// Binary data as Base64 text in the XML files.
    /// </summary>
    public static class Base64Encoder
    {
        /// <summary>
        /// A null array gives "".
        /// </summary>
        public static string ToBase64(byte[] data)
        {
            return data == null ? string.Empty : Convert.ToBase64String(data);
        }

        /// <summary>
        /// Null text gives an empty array; text that is not Base64 gives null.
        /// </summary>
        public static byte[] FromBase64(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return Array.Empty<byte>();
            try
            {
                return Convert.FromBase64String(text.Trim());
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
