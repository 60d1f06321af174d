using System.Reflection;

using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Prerequisites
{
    /// <summary>
    /// Extensions for the <see cref="PrequisiteCondition"/> enum type
    /// </summary>
    public static class PrerequisiteConditionExtensions
    {
        /// <summary>
        /// Retrieves the <see cref="PrequisiteCondition"/> enum's DiagML representation
        /// </summary>
        public static string ToDiagMLString( this PrequisiteCondition val)
        {
            // Returns an empty string for values that are not named members or that lack a
            // StringValueAttribute.
            FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes( typeof( StringValueAttribute ), false );

            if (attributes.Length == 0) return "";
            else return attributes[0].StringValue;
        }
    }

    /// <summary>
    /// Extensions for the <see cref="PrequisiteCondition"/> enum type
    /// </summary>
    public class PrerequisiteConditionClass
    {

        /// <summary>
        /// Parses a <see cref="PrequisiteCondition"/> enum from a string using
        /// the DiagML string representation
        /// </summary>
        /// <param name="s">The <see cref="PrequisiteCondition"/> enum as DiagML string</param>
        /// <param name="result"><see cref="PrequisiteCondition"/> enum value</param>
        /// <returns>Successfuln return</returns>
        public static bool TryParseDiagMLString(string s, out PrequisiteCondition result)
        {
            // Case-sensitive exact match, and the first member in enum order wins on duplicates. A
            // null input never matches.
            foreach (PrequisiteCondition val in System.Enum.GetValues(typeof(PrequisiteCondition)))
            {
                if (val.ToDiagMLString().Equals(s))
                {
                    result = val;
                    return true;
                }
            }
            // On failure the result defaults to OnlyIfDiagnosticallyMeaningful. Rely on the return
            // value, not the result.
            result = PrequisiteCondition.OnlyIfDiagnosticallyMeaningful;
            return false;
        }

    }
}
