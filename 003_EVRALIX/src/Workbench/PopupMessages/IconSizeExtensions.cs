/*
 * Converts IconSize values to and from the texts in their StringValue and DisplayValue attributes.
 * Reflection finds the enum field named after the value and reads its first attribute, and the
 * parsers scan every defined value for a matching ToXmlString result.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.Workbench.PopupMessages
{
    public static class IconSizeExtensions
    {
        public static string ToXmlString(this IconSize val)
        {
            // A value with no named member, such as (IconSize)5, has the ToString "5", so no field
            // is found and an empty string is returned.
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return String.Empty;
            }

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }

            return attributes[0].StringValue;
        }

        public static string ToDisplayValue(this IconSize val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return String.Empty;
            }

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }

            return attributes[0].DisplayValue;
        }
    }

    public class IconSizeClass
    {
        /// <summary>
        /// Matching is ordinal and case-sensitive. "Size48X48" gives Size48X48, while "size48x48",
        /// null or unknown text falls back to Size24X24 without an error.
        /// </summary>
        public static IconSize ParseString(string val)
        {
            foreach (Enum theValue in Enum.GetValues(typeof(IconSize)))
            {
                if (((IconSize)theValue).ToXmlString().Equals(val))
                {
                    return (IconSize)theValue;
                }
            }
            return IconSize.Size24X24;
        }

        /// <summary>
        /// This uses the same scan as ParseString, but the returned bool tells a real match apart
        /// from the Size24X24 fallback left in result.
        /// </summary>
        public static bool TryParseString(string s, out IconSize result)
        {
            foreach (Enum enumVal in Enum.GetValues(typeof(IconSize)))
            {
                if (((IconSize)enumVal).ToXmlString().Equals(s))
                {
                    result = (IconSize)enumVal;
                    return true;
                }
            }

            result = IconSize.Size24X24;
            return false;
        }
    }
}
