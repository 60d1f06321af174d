/*
 * Reads two per-member attributes of DataFieldSource by reflection: StringValueAttribute for the
 * stored text and DisplayValueAttribute for the text shown to users. TryParse matches only the
 * stored text, never the display text.
 */
using System;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    public static class DataFieldSourceClass
    {
        public static string ToXmlString(this DataFieldSource value)
        {
            FieldInfo info = value.GetType().GetField(value.ToString());

            // Values that name no member return an empty string, here and in ToDisplayValue.
            if (info == null)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])info.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";

            return attributes[0].StringValue;
        }

        public static string ToDisplayValue(this DataFieldSource value)
        {
            FieldInfo info = value.GetType().GetField(value.ToString());

            if (info == null)
                return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])info.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";

            return attributes[0].DisplayValue;
        }

        public static bool TryParse(string svalue, out DataFieldSource source)
        {
            foreach (var src in (DataFieldSource[])Enum.GetValues(typeof(DataFieldSource)))
            {
                // Members are tried in value order; the first whose stored text equals the input
                // exactly, case included, is returned.
                if (src.ToXmlString().Equals(svalue))
                {
                    source = src;
                    return true;
                }
            }

            // Unknown on failure; only the return value separates that from a parsed Unknown.
            source = DataFieldSource.Unknown;
            return false;
        }

    }
}
