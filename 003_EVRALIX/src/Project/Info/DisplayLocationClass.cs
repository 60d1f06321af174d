/*
 * Maps each DisplayLocation member to the text of its StringValue attribute by reflection, and
 * back: parsing walks the members and returns the first whose text equals the input, comparing
 * case-sensitively.
 */
using System;
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Info
{
    public static class DisplayLocationExtensions
    {
        public static string ToXmlString(this DisplayLocation val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            StringValueAttribute[]? attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length > 0)
                return attributes[0].StringValue;

            return "";
        }
    }

    public class DisplayLocationClass
    {
        public static DisplayLocation ParseXMLString(string val)
        {
            DisplayLocation[] vals = (DisplayLocation[])Enum.GetValues(typeof(DisplayLocation));
            foreach (DisplayLocation dl in vals)
            {
                if (dl.ToXmlString().Equals(val))
                    return dl;
            }

            // Reached for unmatched input; an empty input instead matches the first member that
            // lacks the attribute.
            return DisplayLocation.Header;
        }
    }
}
