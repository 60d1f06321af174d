/*
 * Converts DataSelection members by reflection: ToXmlString returns a member's
 * StringValueAttribute text and ToDisplayValue its DisplayValueAttribute text, each empty when the
 * attribute is missing. TryParse reverses only the first mapping.
 */
using System;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    public static class DataSelectionClass
    {
        public static string ToXmlString(this DataSelection value)
        {
            FieldInfo info = value.GetType().GetField(value.ToString());

            if (info == null)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])info.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";

            return attributes[0].StringValue;
        }

        public static string ToDisplayValue(this DataSelection value)
        {
            FieldInfo info = value.GetType().GetField(value.ToString());

            // A value outside the declared members has no field, giving an empty string.
            if (info == null)
                return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])info.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";

            return attributes[0].DisplayValue;
        }

        public static bool TryParse(string svalue, out DataSelection source)
        {
            foreach (var src in (DataSelection[])Enum.GetValues(typeof(DataSelection)))
            {
                // The match is exact and case-sensitive; with a null input no member matches.
                if (src.ToXmlString().Equals(svalue))
                {
                    source = src;
                    return true;
                }
            }

            // A failure falls back to SelectedParentItem, an ordinary member, so callers must test
            // the return value before trusting it.
            source = DataSelection.SelectedParentItem;
            return false;
        }

    }
}
