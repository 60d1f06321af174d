/*
 * Reads the StringValue and Description attributes on ReportFormat members by reflection, giving
 * each format its file tag and display text.
 */
using System;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Reports
{
    public static class ReportFormatExtensions
    {
        public static String ToXmlString(this ReportFormat val) {
            // A value outside the declared members has no field of that name, so GetField returns
            // null and an empty string results.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) { return String.Empty; }

            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            // A member without the attribute also yields an empty string.
            if (attributes.Length == 0) {
                return "";
            }

            return attributes[0].StringValue;

        }

        public static String ToDescriptionString(this ReportFormat val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) { return String.Empty; }

            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length == 0)
            {
                return "";
            }

            return attributes[0].Description;

        }
        
    }
}
