/*
 * Maps each BulletedListFormat value to the text in its StringValue or DisplayValue attribute by
 * reflection, and maps StringValue text back to a value. The enum field is found by the name that
 * ToString gives the value, and ParseString tries every defined value's XML text, so each
 * StringValue must stay distinct for parsing to round-trip.
 */
using EVRALIX.Enums;
using System;

namespace EVRALIX.Workbench.Defaults
{
    public static class BulletedListFormatExtensions
    {
        public static string ToXmlString(this BulletedListFormat val)
        {
            // A value with no declared member, such as 8, is named by its number, so no field is
            // found and the empty string is returned.
            var fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
            {
                return string.Empty;
            }

            StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            return attributes[0].StringValue;
        }

        public static string ToDisplayString(this BulletedListFormat val)
        {
            var fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
            {
                return string.Empty;
            }

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            return attributes[0].DisplayValue;
        }
    }

    public class BulletedListFormatClass
    {
        public static BulletedListFormat ParseString(string val)
        {
            // Matching is exact and case-sensitive; null or unknown text falls through to None.
            foreach (BulletedListFormat format in Enum.GetValues(typeof(BulletedListFormat)))
            {
                if (format.ToXmlString().Equals(val))
                {
                    return format;
                }
            }
            return BulletedListFormat.None;
        }
    }
}
