/*
 * Maps Justification values to and from the text in their StringValue attributes. TryParseString
 * checks the input against each value's text in turn.
 */
namespace EVRALIX.Project.Types.Appearance
{
    public static class JustificationExtensions
    {
        public static string ToXmlString(this Justification val)
        {
            // The field lookup by the value's name returns null when the value is not a named
            // member, such as a number cast to the enum.
            System.Reflection.FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null) return string.Empty;

            EVRALIX.Enums.StringValueAttribute[] attributes = (EVRALIX.Enums.StringValueAttribute[])fi.GetCustomAttributes(typeof(EVRALIX.Enums.StringValueAttribute), false);

            // A member without the attribute maps to the empty string.
            if (attributes.Length == 0) return "";
            else return attributes[0].StringValue;
        }
    }

    public static class JustificationClass
    {
        public static bool TryParseString(string s, out Justification result)
        {
            // Comparison is ordinal and case-sensitive. Null input matches nothing and falls
            // through to Left with false.
            foreach (Justification val in System.Enum.GetValues(typeof(Justification)))
            {
                if (JustificationExtensions.ToXmlString(val).Equals(s))
                {
                    result = val;
                    return true;
                }
            }
            result = Justification.Left;
            return false;
        }
    }
}
