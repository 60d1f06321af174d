/*
 * Converts DescriptionPanelDisplayType values to and from the text in their attributes. The two
 * To... extensions find the enum field by name through reflection and return the first StringValue
 * or DisplayValue text. They return an empty string when the field or the attribute is missing.
 * The two Parse methods reverse this by converting every member in turn and comparing, so they
 * depend on the attribute texts staying distinct. Input that matches no member parses to Default.
 */
namespace EVRALIX.Project.Scripting
{
    public static class DescriptionPanelDisplayTypeExtensions
    {
        public static string ToXmlString(this DescriptionPanelDisplayType val)
        {
            // An undefined numeric value, such as a byte cast to 7, has ToString "7", so no field
            // has that name and the result is empty.
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;

            EVRALIX.Enums.StringValueAttribute[] s = (EVRALIX.Enums.StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(EVRALIX.Enums.StringValueAttribute), false);

            if (s.Length == 0)
                return "";
            else
                return s[0].StringValue;
        }

        public static string ToDisplayString(this DescriptionPanelDisplayType val)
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

        public static bool IsInfoPanel(this DescriptionPanelDisplayType val)
        {
            return (val == DescriptionPanelDisplayType.InfoPanel);
        }

        public static bool IsDefault(this DescriptionPanelDisplayType val)
        {
            return (val == DescriptionPanelDisplayType.Default);
        }
    }

    public class DescriptionPanelDisplayTypeClass
    {
        public static DescriptionPanelDisplayType ParseXMLString(string val)
        {
            foreach (DescriptionPanelDisplayType value in System.Enum.GetValues(typeof(DescriptionPanelDisplayType)))
            {
                // The string comparison is ordinal and case-sensitive, so "infopanel" matches
                // nothing and returns Default.
                if (value.ToXmlString().Equals(val))
                    return value;
            }
            return DescriptionPanelDisplayType.Default;
        }

        public static DescriptionPanelDisplayType ParseDisplayString(string val)
        {
            foreach (DescriptionPanelDisplayType value in System.Enum.GetValues(typeof(DescriptionPanelDisplayType)))
            {
                if (value.ToDisplayString().Equals(val))
                    return value;
            }
            return DescriptionPanelDisplayType.Default;
        }
    }
}
