/*
 * Extension helpers for RangeType that read a member's StringValue or DisplayValue attribute by
 * reflection, plus TryParseString, which finds the member whose XML string equals a given text.
 */
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public static class RangeTypeClass
    {
        public static string ToXmlString(this RangeType val)
        {
            // The field is looked up by the member's name; an undefined numeric value has no such
            // field and yields an empty string.
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;
            // A member carrying several attributes uses only the first; one with none yields an
            // empty string.
            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            else
                return attributes[0].StringValue;
        }

        public static string ToDisplayValue(this RangeType val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;
            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            else
                return attributes[0].DisplayValue;
        }

        //Setting enum value by string value - suppose you have value="On" and your enum contains "On" - binded to DisplayValue and contains value "On"
        public static bool TryParseString(string val, out RangeType rangeType)
        {
            // Compares against every member's XML string with case-sensitive ordinal equality and
            // returns the first match, so duplicate strings resolve to the earlier member.
            foreach (RangeType type in Enum.GetValues(typeof(RangeType)))
                if (ToXmlString(type).Equals(val))
                {
                    rangeType = type;
                    return true;
                }
            // When nothing matches, rangeType is Unspecified and the method returns false.
            rangeType = RangeType.Unspecified;
            return false;
        }
    }
}
