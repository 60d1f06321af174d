using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Class to contain the result of a test or script.
    /// </summary>
    public class ResultClass
    {
        /// <summary>
        /// Parses a text string to a Result value.
        /// </summary>
        /// <param name="val">Text value of a Result.
        /// Unmatched string results in Result type of Unknown.</param>
        /// <returns>Result</returns>
        public static Result ParseString(string val)
        {
            // The match is exact and case-sensitive, and the first constant whose stored text
            // equals val wins, so two constants sharing a stored text would always parse to the
            // earlier one.
            foreach (Result type in Enum.GetValues(typeof(Result)))
            {
                if (type.ToXmlString().Equals(val))
                {
                    return type;
                }
            }

            // Null, empty or unmatched text all fall back to Unknown rather than throwing.
            return Result.Unknown;
        }
    }
}
