using System.Reflection;
using System.Xml.Serialization;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH.eXpressML;
/// <summary>
/// Converts between SubfunctionType members and the text carried by their StringValueAttribute in
/// the XML exchange format.
/// </summary>
public static class SubfunctionTypeClass
{
    public static SubfunctionType Parse(string svalue)
    {
        foreach (SubfunctionType value in Enum.GetValues(typeof(SubfunctionType)))
        {
            string str = value.ToXmlString();
            if (svalue.Equals(str))
                return value;
        }
        // Text that matches no member falls back to Unspecified, so callers cannot tell a failed
        // match from a genuine Unspecified value.
        return SubfunctionType.Unspecified;
    }

    public static bool TryParse(string svalue, out SubfunctionType value)
    {
        // A linear scan over all members on every call, each doing a reflection lookup.
        foreach (SubfunctionType result in Enum.GetValues(typeof(SubfunctionType)))
        {
            string str = result.ToXmlString();
            if (svalue.Equals(str))
            {
                value = result;
                return true;
            }
        }

        // The out value is still set on failure, as the language requires.
        value = SubfunctionType.Unspecified;
        return false;
    }

    /// <summary>
    /// Returns the XML string value associated with the enum.
    /// </summary>
    /// <param name="value">Enum value</param>
    /// <returns>String value</returns>
    public static string ToXmlString(this SubfunctionType value)
    {
        // Get the type
        Type type = value.GetType();

        // Get fieldinfo for this type
        FieldInfo? fieldInfo = type.GetField(value.ToString());
        // GetField finds nothing for a numeric value that has no named member.
        if (fieldInfo is null)
            return string.Empty;

        // Get the stringvalue attributes
        StringValueAttribute[] attribs = (StringValueAttribute[])
            fieldInfo.GetCustomAttributes(typeof(StringValueAttribute),
            false);

        // Return the first if there was a match.
        return attribs.Length > 0 ? attribs[0].StringValue : string.Empty;
    }
}
