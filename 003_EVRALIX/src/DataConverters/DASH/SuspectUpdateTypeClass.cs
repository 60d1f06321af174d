/*
 * Maps SuspectUpdateType members to and from the strings in their StringValue attributes, with
 * matching helpers for the display and description attributes. Parsing tries each member in turn
 * through ToXmlString, so a new member becomes parseable once it carries a StringValue attribute.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.DataConverters.DASH
{
    public static class SuspectUpdateTypeClass
    {
        public static SuspectUpdateType Parse(string svalue)
        {
            // Each call reflects over the members until one matches. Matching is ordinal and
            // case-sensitive, and a null input throws.
            foreach (SuspectUpdateType result in Enum.GetValues(typeof(SuspectUpdateType)))
            {
                var xmlString = result.ToXmlString();
                if (svalue.Equals(xmlString))
                {
                    return result;
                }
            }

            // Unmatched text becomes ComponentsAndFaultCodes, which Parse cannot tell apart from a
            // real match.
            return SuspectUpdateType.ComponentsAndFaultCodes;
        }

        public static bool TryParse(string svalue, out SuspectUpdateType value)
        {
            foreach (SuspectUpdateType result in Enum.GetValues(typeof(SuspectUpdateType)))
            {
                var xmlString = result.ToXmlString();
                if (svalue.Equals(xmlString))
                {
                    value = result;
                    return true;
                }
            }
            // On failure the out value is ComponentsAndFaultCodes, alongside a false result.
            value = SuspectUpdateType.ComponentsAndFaultCodes;
            return false;
        }

        public static string ToXmlString(this SuspectUpdateType value)
        {
            // A value without a named field yields an empty string.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])
                fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            return attributes.Length == 0 ? "" : attributes[0].StringValue;
        }

        public static string ToDisplayValue(this SuspectUpdateType value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])
                fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            return attributes.Length == 0 ? "" : attributes[0].DisplayValue;
        }

        public static string ToDescription(this SuspectUpdateType value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            DescriptionAttribute[] attributes = (DescriptionAttribute[])
                fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Only the first DescriptionAttribute counts; a member without one gives an empty
            // string.
            return attributes.Length == 0 ? "" : attributes[0].Description;
        }
    }
}
