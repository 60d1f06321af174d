using System.Reflection;


using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Prerequisites
{
    /// <summary>
    /// Extensions for the <see cref="PrequisiteStatus"/> enum type
    /// </summary>
    public static class PrequisiteStatusExtensions
    {
        /// <summary>
        /// Retrieves the <see cref="PrequisiteStatus"/> enum's DiagML representation
        /// </summary>
        public static string ToDiagMLString( this PrequisiteStatus val)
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
    /// Extensions for the <see cref="PrequisiteStatus"/> enum type
    /// </summary>
    public class PrequisiteStatusClass
    {

        /// <summary>
        /// Parses a <see cref="PrequisiteStatus"/> enum from a string using
        /// the DiagML string representation
        /// </summary>
        /// <param name="s">The <see cref="PrequisiteStatus"/> enum as DiagML string</param>
        /// <param name="result"><see cref="PrequisiteStatus"/> enum value</param>
        /// <returns>Successfuln return</returns>
        public static bool TryParseDiagMLString(string s, out PrequisiteStatus result)
        {
            // Case-sensitive exact match, and the first member in enum order wins. A null input
            // never matches.
            foreach (PrequisiteStatus val in System.Enum.GetValues(typeof(PrequisiteStatus)))
            {
                if (val.ToDiagMLString().Equals(s))
                {
                    result = val;
                    return true;
                }
            }
            // On failure the result defaults to Passed, so only the return value tells success
            // apart.
            result = PrequisiteStatus.Passed;
            return false;
        }

    }
}
