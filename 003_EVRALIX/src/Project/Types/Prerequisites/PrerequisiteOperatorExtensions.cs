using System.Reflection;

using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Prerequisites
{
    /// <summary>
    /// Extensions for the <see cref="PrerequisiteOperator"/> enum type
    /// </summary>
    public static class PrerequisiteOperatorExtensions
    {
        /// <summary>
        /// Retrieves the <see cref="PrerequisiteOperator"/> enum's DiagML representation
        /// </summary>
        public static string ToDiagMLString( this PrerequisiteOperator val)
        {
            // Returns an empty string for unnamed values or members without a
            // StringValueAttribute.
            FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes( typeof( StringValueAttribute ), false );

            if (attributes.Length == 0) return "";
            else return attributes[0].StringValue;
        }
    }

    /// <summary>
    /// Extensions for the <see cref="PrerequisiteOperator"/> enum type
    /// </summary>
    public class PrerequisiteOperatorClass
    {

        /// <summary>
        /// Parses a <see cref="PrerequisiteOperator"/> enum from a string using
        /// the DiagML string representation
        /// </summary>
        /// <param name="s">The <see cref="PrerequisiteOperator"/> enum as DiagML string</param>
        /// <param name="result"><see cref="PrerequisiteOperator"/> enum value</param>
        /// <returns>Successfuln return</returns>
        public static bool TryParseDiagMLString(string s, out PrerequisiteOperator result)
        {
            // Case-sensitive exact match, and the first member in enum order wins. A null input
            // never matches.
            foreach (PrerequisiteOperator val in System.Enum.GetValues(typeof(PrerequisiteOperator)))
            {
                if (val.ToDiagMLString().Equals(s))
                {
                    result = val;
                    return true;
                }
            }
            // On failure the result defaults to AND. Check the return value.
            result = PrerequisiteOperator.AND;
            return false;
        }

    }
}
