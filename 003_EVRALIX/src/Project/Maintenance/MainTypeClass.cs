/*
 * Maps MainType values to and from the text held in their StringValue and DisplayValue attributes,
 * found by reflection on the enum member. The two parsers scan every member and compare that text,
 * falling back to Replace when nothing matches.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Maintenance
{
    /// <summary>
    /// Conversions between MainType and its Xml and display strings.
    /// </summary>
    public static class MainTypeClass
    {
        public static string ToXmlString(this MainType val)
        {
            // A value that names no member, such as a cast integer, gives digits from ToString, so
            // GetField returns null and the result is empty; a member without the attribute also
            // gives empty.
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;
            StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attributes.Length > 0 ? attributes[0].StringValue : string.Empty;
        }

        public static string ToDisplayValue(this MainType val)
        {
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;
            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            return attributes.Length > 0 ? attributes[0].DisplayValue : string.Empty;
        }

        /// <summary>
        /// On failure the result is Replace, the default maintenance type.
        /// </summary>
        public static bool TryParseXmlString(string val, out MainType result)
        {
            // Linear scan with an exact, case-sensitive comparison, so text differing only in case
            // does not match; a null val matches nothing and yields Replace with false.
            foreach (MainType t in Enum.GetValues(typeof(MainType)))
            {
                if (t.ToXmlString().Equals(val))
                {
                    result = t;
                    return true;
                }
            }
            result = MainType.Replace;
            return false;
        }

        public static bool TryParseDisplayString(string val, out MainType result)
        {
            foreach (MainType t in Enum.GetValues(typeof(MainType)))
            {
                // Same scan as TryParseXmlString, but against the DisplayValue text that
                // ToDisplayValue returns.
                if (t.ToDisplayValue().Equals(val))
                {
                    result = t;
                    return true;
                }
            }
            result = MainType.Replace;
            return false;
        }
    }
}
