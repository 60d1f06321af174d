/*
 * Converts DataFieldEntityField members to and from the text in each member's
 * StringValueAttribute, found by reflection; TryParse takes the first member whose text matches
 * exactly.
 */
using System;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    public static class DataFieldEntityFieldClass
    {
        public static string ToXmlString(this DataFieldEntityField value)
        {
            FieldInfo info = value.GetType().GetField(value.ToString());

            // An undefined value, such as a cast integer, has no field and gives an empty string.
            if (info == null)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])info.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";

            return attributes[0].StringValue;
        }

        public static bool TryParse(string value, out DataFieldEntityField entity)
        {
            foreach (var ent in (DataFieldEntityField[])Enum.GetValues(typeof(DataFieldEntityField)))
            {
                if (ent.ToXmlString().Equals(value))
                {
                    entity = ent;
                    return true;
                }
            }

            // Unknown is a real member too, so only the return value tells a failure apart.
            entity = DataFieldEntityField.Unknown;
            return false;
        }
    }
}
