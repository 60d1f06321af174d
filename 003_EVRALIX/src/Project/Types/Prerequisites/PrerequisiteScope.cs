using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Prerequisites
{
    /// <summary>
    /// Extensions for the <see cref="PrequisiteScope"/> enum type
    /// </summary>
    public static class PrequisiteScopeExtensions
    {
        /// <summary>
        /// Retrieves the <see cref="PrequisiteScope"/> enum's DiagML representation
        /// </summary>
        public static string ToDiagMLString( this PrequisiteScope val)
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
    /// Extensions for the <see cref="PrequisiteScope"/> enum type
    /// </summary>
    public class PrequisiteScopeClass
    {

        /// <summary>
        /// Parses a <see cref="PrequisiteScope"/> enum from a string using
        /// the DiagML string representation
        /// </summary>
        /// <param name="s">The <see cref="PrequisiteScope"/> enum as DiagML string</param>
        /// <param name="result"><see cref="PrequisiteScope"/> enum value</param>
        /// <returns>Successfuln return</returns>
        public static bool TryParseDiagMLString(string s, out PrequisiteScope result)
        {
            // Case-sensitive exact match, and the first matching member wins. A null input returns
            // false.
            foreach (PrequisiteScope val in System.Enum.GetValues(typeof(PrequisiteScope)))
            {
                if (val.ToDiagMLString().Equals(s))
                {
                    result = val;
                    return true;
                }
            }
            // On failure the result defaults to AllTests. Check the return value.
            result = PrequisiteScope.AllTests;
            return false;
        }

    }
}
