/*
 * Maps FieldType values to and from the text given by their StringValueAttribute. ToXmlString
 * reads the attribute through reflection, TryParseString tries every enum value against the input,
 * and ParseString falls back to Unknown.
 */
namespace DesignViewer.Commenting;
public static class FieldTypeClass
{
    public static string ToXmlString(this FieldType val)
    {
        // GetField returns null for a value with no named member, such as a cast integer, and that
        // value then yields an empty string.
        System.Reflection.FieldInfo? fi = val.GetType().GetField(val.ToString());

        if (fi == null)
        {
            return string.Empty;
        }

        EVRALIX.Enums.StringValueAttribute[]? attributes = (EVRALIX.Enums.StringValueAttribute[]?)fi.GetCustomAttributes(typeof(EVRALIX.Enums.StringValueAttribute), false);

        if (attributes == null || attributes.Length == 0)
        {
            return "";
        }
        return attributes[0].StringValue;
    }
    public static bool TryParseString(string value, out FieldType fieldType)
    {
        foreach (FieldType val in System.Enum.GetValues(typeof(FieldType)))
        {
            // Matching ignores case, and the first match in enum order wins; a null input never
            // matches, so it ends as Unknown and false.
            if (ToXmlString(val).Equals(value, System.StringComparison.OrdinalIgnoreCase))
            {
                fieldType = val;
                return true;
            }
        }
        fieldType = FieldType.Unknown;
        return false;
    }

    public static FieldType ParseString(string value)
    {
        return TryParseString(value, out FieldType fieldType) ? fieldType : FieldType.Unknown;
    }
}
