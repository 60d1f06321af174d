using SkiaSharp;

namespace EVRALIX.Utility
{
    /// <summary>
    /// String helpers: the name order used by every sorted list, revision increments, hex text and
    /// wrapped text measuring.
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// Compares names so that runs of digits compare by their number ("R2" before "R10") and
        /// the rest compares without regard to case; names equal that way fall back to an ordinal
        /// compare. Null sorts first.
        /// </summary>
        public static int PartialCompare(this string s1, string s2)
        {
            if (ReferenceEquals(s1, s2)) return 0;
            if (s1 == null) return -1;
            if (s2 == null) return 1;

            int i = 0, j = 0;
            while (i < s1.Length && j < s2.Length)
            {
                if (char.IsDigit(s1[i]) && char.IsDigit(s2[j]))
                {
                    int si = i, sj = j;
                    while (i < s1.Length && char.IsDigit(s1[i])) i++;
                    while (j < s2.Length && char.IsDigit(s2[j])) j++;
                    string n1 = s1.Substring(si, i - si).TrimStart('0');
                    string n2 = s2.Substring(sj, j - sj).TrimStart('0');
                    if (n1.Length != n2.Length) return n1.Length < n2.Length ? -1 : 1;
                    int c = string.CompareOrdinal(n1, n2);
                    if (c != 0) return c;
                }
                else
                {
                    int c = char.ToUpperInvariant(s1[i]).CompareTo(char.ToUpperInvariant(s2[j]));
                    if (c != 0) return c;
                    i++;
                    j++;
                }
            }
            if (i < s1.Length) return 1;
            if (j < s2.Length) return -1;
            return string.CompareOrdinal(s1, s2);
        }

        /// <summary>
        /// The next value of a revision or counter, carried like an odometer: in Alpha mode "A"
        /// gives "B" and "AZ" gives "BA"; in Numeric mode "9" gives "10"; in AlphaNumeric mode the
        /// digits run before the letters ("A9" gives "AA", "Z" gives "10"). Letter case is kept;
        /// characters outside the mode's set are skipped. An empty value gives "A" or "1".
        /// </summary>
        public static string Increment(string value, IncrementMode mode)
        {
            string symbols = mode switch
            {
                IncrementMode.Alpha => "ABCDEFGHIJKLMNOPQRSTUVWXYZ",
                IncrementMode.Numeric => "0123456789",
                _ => "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"
            };
            if (string.IsNullOrEmpty(value))
            {
                return mode == IncrementMode.Alpha ? "A" : "1";
            }

            char[] chars = value.ToCharArray();
            for (int k = chars.Length - 1; k >= 0; k--)
            {
                bool lower = char.IsLower(chars[k]);
                int pos = symbols.IndexOf(char.ToUpperInvariant(chars[k]));
                if (pos < 0) continue;
                if (pos < symbols.Length - 1)
                {
                    char next = symbols[pos + 1];
                    chars[k] = lower ? char.ToLowerInvariant(next) : next;
                    return new string(chars);
                }
                chars[k] = lower ? char.ToLowerInvariant(symbols[0]) : symbols[0];
                // Carry into the next symbol on the left; past the first a new one is added.
                int left = k - 1;
                while (left >= 0 && symbols.IndexOf(char.ToUpperInvariant(chars[left])) < 0) left--;
                if (left < 0)
                {
                    char first = mode == IncrementMode.Alpha ? symbols[0] : symbols[1];
                    return new string(chars, 0, k) + (lower ? char.ToLowerInvariant(first) : first) + new string(chars, k, chars.Length - k);
                }
                k = left + 1;
            }
            return new string(chars);
        }

        /// <summary>
        /// Bytes of hex text, with or without "-" or blank separators ("0A-FF" or "0AFF"); null if
        /// the text is not hex.
        /// </summary>
        public static byte[] ConvertHexStringToByteArray(string hex)
        {
            string s = new string(hex.Where(ch => ch != '-' && !char.IsWhiteSpace(ch)).ToArray());
            try
            {
                return Convert.FromHexString(s);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// How many pixels tall the text is when wrapped at spaces to the width: the line count
        /// times the line spacing (font size + 2).
        /// </summary>
        public static float MeasureWrappedTextHeight(string text, SKFont font, float width)
        {
            if (string.IsNullOrEmpty(text)) return 0f;
            float lineSpacing = font.Size + 2f;
            float height = 0f;
            string remaining = text;
            while (remaining.Length > 0)
            {
                int count = font.BreakText(remaining, width, out _);
                if (count <= 0) break;
                int breakAt = count;
                if (breakAt < remaining.Length)
                {
                    int lastSpace = remaining.LastIndexOf(' ', breakAt - 1, breakAt);
                    if (lastSpace > 0) breakAt = lastSpace;
                }
                remaining = remaining.Substring(breakAt).TrimStart();
                height += lineSpacing;
            }
            return height;
        }
    }
}
