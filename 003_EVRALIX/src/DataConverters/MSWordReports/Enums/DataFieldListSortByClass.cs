/*
 * Maps DataFieldListSortBy members to the text of their StringValueAttribute and back, in both
 * directions by reflection over the enum's fields.
 */
using System;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    public static class DataFieldListSortByClass
    {
        public static string ToXmlString(this DataFieldListSortBy value)
        {
            FieldInfo info = value.GetType().GetField(value.ToString());

            // A value that names no member has no field and gives an empty string.
            if (info == null)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])info.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;

            return attributes[0].StringValue;
        }

        public static bool TryParse(string value, out DataFieldListSortBy entity)
        {
            foreach (var ent in (DataFieldListSortBy[])Enum.GetValues(typeof(DataFieldListSortBy)))
            {
                // The comparison is exact and case-sensitive, and a null input matches no member.
                if (ent.ToXmlString().Equals(value))
                {
                    entity = ent;
                    return true;
                }
            }

            // A failure still yields Original, a usable member, so check the return value.
            entity = DataFieldListSortBy.Original;
            return false;
        }
    }
}
