/*
 * Converts eXpressIDType values to and from the text of their StringValueAttribute, mirroring
 * FieldTypeClass. ToXmlString looks the attribute up by reflection, and parsing scans every enum
 * value for a case-insensitive match, giving Unknown when none matches.
 */
namespace DesignViewer.Commenting;
public static class eXpressIDTypeClass
{
    public static string ToXmlString(this eXpressIDType val)
    {
        System.Reflection.FieldInfo? fi = val.GetType().GetField(val.ToString());

        if (fi == null)
        {
            return string.Empty;
        }

        EVRALIX.Enums.StringValueAttribute[]? attributes = (EVRALIX.Enums.StringValueAttribute[]?)fi.GetCustomAttributes(typeof(EVRALIX.Enums.StringValueAttribute), false);

        // A value without the attribute converts to an empty string.
        if (attributes == null || attributes.Length == 0)
        {
            return "";
        }
        return attributes[0].StringValue;
    }
    public static bool TryParseString(string value, out eXpressIDType idType)
    {
        foreach (eXpressIDType val in System.Enum.GetValues(typeof(eXpressIDType)))
        {
            if (ToXmlString(val).Equals(value, System.StringComparison.OrdinalIgnoreCase))
            {
                idType = val;
                return true;
            }
        }
        idType = eXpressIDType.Unknown;
        return false;
    }

    /// <summary>
    /// Use ParseString when a failed match should simply yield Unknown.
    /// </summary>
    public static eXpressIDType ParseString(string value)
    {
        return TryParseString(value, out eXpressIDType idType) ? idType : eXpressIDType.Unknown;
    }
}
