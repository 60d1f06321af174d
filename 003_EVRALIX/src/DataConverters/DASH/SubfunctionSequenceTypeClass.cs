/*
 * Converts SubfunctionSequenceType to and from the text held in each member's StringValue
 * attribute, so parsing and writing use the same strings. Parse and TryParse walk the enum members
 * and compare each member's ToXmlString with the input. The display and description helpers read
 * their own attributes in the same way.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.DataConverters.DASH
{
    public static class SubfunctionSequenceTypeClass
    {
        public static SubfunctionSequenceType Parse(string svalue)
        {
            // Comparison is exact and case-sensitive, and the first member in Enum.GetValues order
            // whose string matches wins. A null input throws on svalue.Equals.
            foreach (SubfunctionSequenceType result in Enum.GetValues(typeof(SubfunctionSequenceType)))
            {
                var xmlString = result.ToXmlString();
                if (svalue.Equals(xmlString))
                {
                    return result;
                }
            }

            // No match returns Unspecified, which Parse cannot distinguish from a real match on
            // Unspecified.
            return SubfunctionSequenceType.Unspecified;
        }

        public static bool TryParse(string svalue, out SubfunctionSequenceType value)
        {
            foreach (SubfunctionSequenceType result in Enum.GetValues(typeof(SubfunctionSequenceType)))
            {
                var xmlString = result.ToXmlString();
                if (svalue.Equals(xmlString))
                {
                    value = result;
                    return true;
                }
            }
            // TryParse reports the miss by returning false while still setting Unspecified.
            value = SubfunctionSequenceType.Unspecified;
            return false;
        }

        public static string ToXmlString(this SubfunctionSequenceType value)
        {
            // A value that is not a single named member finds no field and gives an empty string.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])
                fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            return attributes.Length == 0 ? "" : attributes[0].StringValue;
        }

        public static string ToDisplayValue(this SubfunctionSequenceType value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])
                fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            return attributes.Length == 0 ? "" : attributes[0].DisplayValue;
        }

        public static string ToDescription(this SubfunctionSequenceType value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            DescriptionAttribute[] attributes = (DescriptionAttribute[])
                fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Only the first DescriptionAttribute is used; a member without one gives an empty
            // string.
            return attributes.Length == 0 ? "" : attributes[0].Description;
        }
    }
}
