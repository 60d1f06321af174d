/*
 * Converts DiagnosticBannerDisplay values to their StringValue or DisplayValue attribute text by
 * reflection, and parses the StringValue text back. TryParseString compares against ToXmlString
 * output, so it accepts exactly the text that method produces.
 */
using System;
using System.Reflection;

namespace EVRALIX.Project.Banners
{

    public static class DiagnosticBannerDisplayClass
    {
        /// <summary>
        /// The result is empty when the value is not a named member or has no StringValue
        /// attribute. A cast integer with no field is one such case, since GetField on its numeric
        /// ToString finds nothing.
        /// </summary>
        public static string ToXmlString(this DiagnosticBannerDisplay val) {
            FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return "";

            Enums.StringValueAttribute[]? attributes = (Enums.StringValueAttribute[])fieldInfo
                .GetCustomAttributes(typeof(Enums.StringValueAttribute), false);

            if (attributes.Length == 0) return "";

            return attributes[0].StringValue;
        }

        public static string ToDisplayString(this DiagnosticBannerDisplay val) {
            FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return "";

            Enums.DisplayValueAttribute[]? attributes = (Enums.DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(Enums.DisplayValueAttribute), false);

            if (attributes.Length == 0) return "";

            return attributes[0].DisplayValue;
        }

        /// <summary>
        /// Comparison is case-sensitive and a null s never matches. On failure result is
        /// NeverDisplay and false is returned, so callers should test the return value rather than
        /// result.
        /// </summary>
        public static bool TryParseString(string s, out DiagnosticBannerDisplay result) {
            foreach (DiagnosticBannerDisplay val in Enum.GetValues(typeof(DiagnosticBannerDisplay))) {
                if (val.ToXmlString().Equals(s)) {
                    result = val;
                    return true;
                }
            }
            result = DiagnosticBannerDisplay.NeverDisplay;
            return false;
        }
    }
}
