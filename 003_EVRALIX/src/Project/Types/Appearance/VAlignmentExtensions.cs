/*
 * Maps vertical alignment values to the text in their StringValue attribute and back, for XML.
 */
using EVRALIX.Enums;
using System;

namespace EVRALIX.Project.Types.Appearance
{
    public static class VAlignmentExtensions
    {
        public static string ToXmlString(this VAlignment val)
        {
            // A member without the attribute, or a value with no named field, maps to an empty
            // string.
            System.Reflection.FieldInfo? field = val.GetType().GetField(val.ToString());
            if (field == null) return string.Empty;
            StringValueAttribute[] attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            else
            {
                return attributes[0].StringValue;
            }
        }
    }

    public class VAlignmentClass
    {
        public static bool TryParseString(string s, out VAlignment result)
        {
            // Compares s against every member's attribute text; on no match, result is Middle and
            // false is returned.
            foreach (VAlignment val in Enum.GetValues(typeof(VAlignment)))
            {
                if (val.ToXmlString().Equals(s))
                {
                    result = val;
                    return true;
                }
            }
            result = VAlignment.Middle;
            return false;
        }
    }
}
