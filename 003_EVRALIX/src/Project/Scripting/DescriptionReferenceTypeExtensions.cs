/*
 * Maps DescriptionReferenceType values to the XML and display strings held in their attributes,
 * and parses those strings back. Reflection finds the enum field by name, and the first matching
 * attribute supplies the text. A missing field or attribute gives an empty string. Parsing tries
 * each member in declaration order and returns Tests when nothing matches.
 */
namespace EVRALIX.Project.Scripting
{
    public static class DescriptionReferenceTypeExtensions
    {
        public static string ToXmlString(this DescriptionReferenceType val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;

            EVRALIX.Enums.StringValueAttribute[] s = (EVRALIX.Enums.StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(EVRALIX.Enums.StringValueAttribute), false);

            if (s.Length == 0)
                return "";
            else
                return s[0].StringValue;
        }

        public static string ToDisplayString(this DescriptionReferenceType val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;

            EVRALIX.Enums.DisplayValueAttribute[] s = (EVRALIX.Enums.DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(EVRALIX.Enums.DisplayValueAttribute), false);

            if (s.Length == 0)
                return "";
            else
                return s[0].DisplayValue;
        }
    }

    public class DescriptionReferenceTypeClass
    {
        public static DescriptionReferenceType ParseXMLString(string val)
        {
            foreach (DescriptionReferenceType value in System.Enum.GetValues(typeof(DescriptionReferenceType)))
            {
                if (value.ToXmlString().Equals(val))
                    return value;
            }
            // An empty string also lands here, because each member carries a non-empty XML token.
            return DescriptionReferenceType.Tests;
        }

        public static DescriptionReferenceType ParseDisplayString(string val)
        {
            foreach (DescriptionReferenceType value in System.Enum.GetValues(typeof(DescriptionReferenceType)))
            {
                // Display matching needs the spaced label, so "FaultGroups" parses to Tests here,
                // while "Fault Groups" gives FaultGroups.
                if (value.ToDisplayString().Equals(val))
                    return value;
            }
            return DescriptionReferenceType.Tests;
        }
    }
}
