/*
 * Maps HeaderFooterIndex members to the text of their StringValueAttribute and back, looking the
 * attribute up by reflection on each call.
 */
using System;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    public static class HeaderFooterIndexClass
    {
        public static string ToXmlString(this HeaderFooterIndex value)
        {
            FieldInfo info = value.GetType().GetField(value.ToString());

            // An undefined value has no matching field and yields an empty string.
            if (info == null)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])info.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;

            return attributes[0].StringValue;
        }

        public static bool TryParse(string value, out HeaderFooterIndex entity)
        {
            foreach (var ent in (HeaderFooterIndex[])Enum.GetValues(typeof(HeaderFooterIndex)))
            {
                if (ent.ToXmlString().Equals(value))
                {
                    entity = ent;
                    return true;
                }
            }

            // Falls back to HeaderFooterPrimary, the same default a new HeaderFooter uses, and
            // returns false.
            entity = HeaderFooterIndex.HeaderFooterPrimary;
            return false;
        }
    }
}
