/*
 * Reads the StringValue and Description attribute texts of ReportType values through the enum
 * field named after each value. It parses text back by matching it against every value's
 * ToXmlString result and returns Unknown when nothing matches.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.Workbench.Reports
{
    public static class ReportTypeExtensions
    {
        public static string ToXmlString(this ReportType val)
        {
            // For a numeric value outside the declared members, ToString yields digits, so
            // GetField finds nothing and the result is empty.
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

        public static string ToDescription(this ReportType val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return String.Empty;
            }

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }

            return attributes[0].Description;
        }
    }

    public class ReportTypeClass
    {
        /// <summary>
        /// The comparison is ordinal and case-sensitive, so the text must equal a StringValue
        /// exactly, and null or differently cased input gives Unknown.
        /// </summary>
        public static ReportType ParseString(string val)
        {
            foreach (Enum theValue in Enum.GetValues(typeof(ReportType)))
            {
                if (((ReportType)theValue).ToXmlString().Equals(val))
                {
                    return (ReportType)theValue;
                }
            }
            return ReportType.Unknown;
        }
    }
}
