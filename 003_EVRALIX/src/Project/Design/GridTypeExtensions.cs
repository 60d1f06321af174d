/*
 * Gives each GridType value the text of its StringValueAttribute, or empty text when the field or
 * the attribute is absent.
 */
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Design;
public static class GridTypeExtensions
{
    public static string ToXmlString(this GridType val)
    {
        FieldInfo? fi = val.GetType().GetField(val.ToString());
        if(fi == null)
            return string.Empty;
        var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
        return attributes.Length > 0 ? attributes[0].StringValue : "";
    }
}
