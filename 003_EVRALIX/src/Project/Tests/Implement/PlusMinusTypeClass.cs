/*
 * Extension helpers that map PlusMinusType members to text through reflection: the member's field
 * is found by name and its StringValue or DisplayValue attribute is read. TryParseString reverses
 * the XML mapping by testing every member in turn.
 */
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public static class PlusMinusTypeClass
    {
        public static string ToXmlString(this PlusMinusType val)
        {
            // A value that names no declared member, such as an integer cast to the enum, makes
            // GetField return null, and the result is empty.
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;
            // Only the first attribute is used; a member without one maps to an empty string.
            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            else
                return attributes[0].StringValue;
        }

        public static string ToDisplayValue(this PlusMinusType val)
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
        public static bool TryParseString(string val, out PlusMinusType plusMinusType)
        {
            // A linear scan with case-sensitive ordinal comparison; the first member in GetValues
            // order whose XML string matches wins, so an empty input matches the first member
            // lacking a StringValue attribute.
            foreach (PlusMinusType type in Enum.GetValues(typeof(PlusMinusType)))
                if (ToXmlString(type).Equals(val))
                {
                    plusMinusType = type;
                    return true;
                }
            // On no match, the out value is Unspecified and false is returned.
            plusMinusType = PlusMinusType.Unspecified;
            return false;
        }
    }
}
