using System.Reflection;

using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Prerequisites
{
    /// <summary>
    /// Extensions for the <see cref="PrerequisiteCoverageStatus"/> enum type
    /// </summary>
    public static class PrerequisiteCoverageStatusExtensions
    {
        /// <summary>
        /// Retrieves the <see cref="PrerequisiteCoverageStatus"/> enum's DiagML representation
        /// </summary>
        public static string ToDiagMLString( this PrerequisiteCoverageStatus val)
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
    /// Extensions for the <see cref="PrerequisiteCoverageStatus"/> enum type
    /// </summary>
    public class PrerequisiteCoverageStatusClass
    {

        /// <summary>
        /// Parses a <see cref="PrerequisiteCoverageStatus"/> enum from a string using
        /// the DiagML string representation
        /// </summary>
        /// <param name="s">The <see cref="PrerequisiteCoverageStatus"/> enum as DiagML string</param>
        /// <param name="result"><see cref="PrerequisiteCoverageStatus"/> enum value</param>
        /// <returns>Successfuln return</returns>
        public static bool TryParseDiagMLString(string s, out PrerequisiteCoverageStatus result)
        {
            // Case-sensitive exact match, and the first matching member wins. A null input returns
            // false.
            foreach (PrerequisiteCoverageStatus val in System.Enum.GetValues(typeof(PrerequisiteCoverageStatus)))
            {
                if (val.ToDiagMLString().Equals(s))
                {
                    result = val;
                    return true;
                }
            }
            // On failure the result defaults to ProvenGood, which is indistinguishable from a real
            // match without the return value.
            result = PrerequisiteCoverageStatus.ProvenGood;
            return false;
        }

    }
}
