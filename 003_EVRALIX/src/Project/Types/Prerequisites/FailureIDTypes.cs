using System.Reflection;

using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Prerequisites
{
    /// <summary>
    /// Extensions for the <see cref="FailureIDType"/> enum type
    /// </summary>
    public static class FailureIDTypeExtensions
    {
        /// <summary>
        /// Retrieves the <see cref="FailureIDType"/> enum's DiagML representation
        /// </summary>
        public static string ToDiagMLString( this FailureIDType val)
        {
            // The field is null when the value is not a named member, such as a cast from an
            // undefined number. That case yields an empty string.
            FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null) return string.Empty;

            // Only the first StringValueAttribute is used. A member without one maps to "".
            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes( typeof( StringValueAttribute ), false );

            if (attributes.Length == 0) return "";
            else return attributes[0].StringValue;
        }

        /// <summary>
        /// Retrieves the <see cref="FailureIDType"/> enum's Display representation
        /// </summary>
        public static string ToDisplayString( this FailureIDType val)
        {
            // Same lookup as ToDiagMLString but reads DisplayValueAttribute instead.
            FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null) return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes( typeof( DisplayValueAttribute ), false );

            if (attributes.Length == 0) return "";
            else return attributes[0].DisplayValue;
        }
    }

    /// <summary>
    /// Extensions for the <see cref="FailureIDType"/> enum type
    /// </summary>
    public class FailureIDTypeClass
    {

        /// <summary>
        /// Parses a <see cref="FailureIDType"/> enum from a string using
        /// the DiagML string representation
        /// </summary>
        /// <param name="s">The <see cref="FailureIDType"/> enum as DiagML string</param>
        /// <param name="result"><see cref="FailureIDType"/> enum value</param>
        /// <returns>Successfuln return</returns>
        public static bool TryParseDiagMLString(string s, out FailureIDType result)
        {
            // Linear scan with case-sensitive ordinal Equals. If two members share a string, the
            // first in enum order wins. A null input never matches.
            foreach (FailureIDType val in System.Enum.GetValues(typeof(FailureIDType)))
            {
                if (val.ToDiagMLString().Equals(s))
                {
                    result = val;
                    return true;
                }
            }
            // On failure the out value is still set, to Function, so callers must check the return
            // value.
            result = FailureIDType.Function;
            return false;
        }

        /// <summary>
        /// Parses a <see cref="FailureIDType"/> enum from a string using
        /// the Display string representation
        /// </summary>
        /// <param name="s">The <see cref="FailureIDType"/> enum as Display string</param>
        /// <param name="result"><see cref="FailureIDType"/> enum value</param>
        /// <returns>Successfuln return</returns>
        public static bool TryParseDisplayString(string s, out FailureIDType result)
        {
            // Same matching rules as TryParseDiagMLString, applied to the display text.
            foreach (FailureIDType val in System.Enum.GetValues(typeof(FailureIDType)))
            {
                if (val.ToDisplayString().Equals(s))
                {
                    result = val;
                    return true;
                }
            }
            result = FailureIDType.Function;
            return false;
        }

    }
}
