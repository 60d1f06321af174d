/*
 * Extension methods that map ShowTimeType members to the XML string and display text taken from
 * their attributes, and map XML strings back to members. Both parse methods scan the members in
 * declaration order. ParseString silently falls back to No. TryParseString also reports whether a
 * match was found.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement.Details
{

    public static class ShowTimeTypeClass
    {
        public static string ToXmlString(this ShowTimeType val)
        {
            // An undefined numeric value has no field and maps to an empty string.
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;
            StringValueAttribute[] attribs = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attribs.Length > 0 ? attribs[0].StringValue : string.Empty;
        }

        public static string ToDisplayValue(this ShowTimeType val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;
            DisplayValueAttribute[] attribs = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            return attribs.Length > 0 ? attribs[0].DisplayValue : string.Empty;
        }

        /// <summary>
        /// The comparison is case-sensitive, and the first match wins. An unmatched or null input
        /// returns No, which cannot be told apart from a real match on No; TryParseString makes
        /// that difference visible.
        /// </summary>
        public static ShowTimeType ParseString(string val)
        {
            foreach (var s in Enum.GetValues(typeof(ShowTimeType)))
            {
                if (ToXmlString((ShowTimeType)s).Equals(val))
                {
                    return (ShowTimeType)s;
                }
            }
            return ShowTimeType.No;
        }

        public static bool TryParseString(string val, out ShowTimeType ShowTimeType)
        {
            foreach (var s in Enum.GetValues(typeof(ShowTimeType)))
            {
                if (ToXmlString((ShowTimeType)s).Equals(val))
                {
                    ShowTimeType = (ShowTimeType)s;
                    return true;
                }
            }
            // On failure the out value is No, the same fallback ParseString uses.
            ShowTimeType = ShowTimeType.No;
            return false;
        }
    }
}
