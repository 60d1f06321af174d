/*
 * Maps ReportFormat values to the texts in their StringValue and Description attributes by reading
 * them from the enum field named after the value. It also parses text back by comparing it with
 * every value's ToXmlString result, and unmatched text yields PDF.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.Workbench.Reports
{
    public static class ReportFormatExtensions
    {
        public static string ToXmlString(this ReportFormat val)
        {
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

        /// <summary>
        /// Reads the Description text instead of the StringValue. It returns empty when the value
        /// has no named field or lacks the attribute.
        /// </summary>
        public static string ToDescriptionString(this ReportFormat val)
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

    public class ReportFormatClass
    {
        public static ReportFormat ParseString(string val)
        {
            foreach (Enum theValue in Enum.GetValues(typeof(ReportFormat)))
            {
                if (((ReportFormat)theValue).ToXmlString().Equals(val))
                {
                    return (ReportFormat)theValue;
                }
            }
            // Reached when no value's StringValue equals val exactly and case-sensitively, which
            // includes null input.
            return ReportFormat.PDF;
        }
    }
}
