/*
 * Gives each TemplateType member two strings from its attributes, read by reflection: a stored
 * form from StringValueAttribute and a display form from DisplayValueAttribute. TryParse turns a
 * stored form back into a member.
 */
using System;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    public static class TemplateTypeClass
    {
        public static string ToXmlString(this TemplateType value)
        {
            FieldInfo info = value.GetType().GetField(value.ToString());

            // An undefined value finds no field and returns an empty string, as it does in
            // ToDisplayValue.
            if (info == null)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])info.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";

            return attributes[0].StringValue;
        }

        public static string ToDisplayValue(this TemplateType value)
        {
            FieldInfo info = value.GetType().GetField(value.ToString());

            if (info == null)
                return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])info.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";

            return attributes[0].DisplayValue;
        }

        public static bool TryParse(string svalue, out TemplateType source)
        {
            // Every member is tested in value order, and the first exact, case-sensitive match is
            // taken.
            foreach (var src in (TemplateType[])Enum.GetValues(typeof(TemplateType)))
            {
                if (src.ToXmlString().Equals(svalue))
                {
                    source = src;
                    return true;
                }
            }

            // Unknown on failure, so the bool result is the only reliable signal.
            source = TemplateType.Unknown;
            return false;
        }

    }
}
