/*
 * Reads text attached to TestFilterMethod members by reflection: each method finds the enum field
 * named by the value and returns the first matching attribute's text, or an empty string when no
 * field or attribute exists.
 */
using System.Reflection;

namespace EVRALIX.Project.Tests;

public static class TestFilterMethodExtensions
{
    /// <summary>get the display value attribute of the enum</summary>
    public static string ToDisplayValue(this TestFilterMethod val)
    {
        // An undefined value such as (TestFilterMethod)99 turns into "99", which names no field,
        // so GetField returns null.
        FieldInfo fi = val.GetType().GetField(val.ToString());
        if (fi == null)
        {
            return string.Empty;
        }
        Enums.DisplayValueAttribute[] attributes = (Enums.DisplayValueAttribute[])fi.GetCustomAttributes(typeof(Enums.DisplayValueAttribute), false);
        if (attributes.Length == 0)
        {
            return "";
        }
        return attributes[0].DisplayValue;
    }

    /// <summary>get the string value attribute of the enum</summary>
    public static string ToXmlString(this TestFilterMethod val)
    {
        FieldInfo fi = val.GetType().GetField(val.ToString());
        if (fi == null)
        {
            return string.Empty;
        }
        // Only the first StringValueAttribute counts; ParseString compares against this text.
        Enums.StringValueAttribute[] attributes = (Enums.StringValueAttribute[])fi.GetCustomAttributes(typeof(Enums.StringValueAttribute), false);
        if (attributes.Length == 0)
        {
            return "";
        }
        return attributes[0].StringValue;
    }
}
