/*
 * Converts ScriptActionType values to and from the strings held in their StringValue and
 * DisplayValue attributes. The To methods look up each enum member's field by reflection and read
 * its attribute. The Parse methods compare the input against every member's string and take the
 * first match. IsSingleType singles out the two troubleshooting description kinds.
 */
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project.Scripting;

public static class ScriptActionTypeExtensions
{
    public static string ToXmlString(this ScriptActionType val)
    {
        // For a number with no named member, ToString yields digits, so no field is found. For
        // example, (ScriptActionType)42 gives "42" and the method returns an empty string.
        FieldInfo? customAttributes = val.GetType().GetField(val.ToString());

        if (customAttributes == null)
            return string.Empty;

        var attributes = (StringValueAttribute[])customAttributes.GetCustomAttributes(typeof(StringValueAttribute), false);
        // A member without the attribute also yields an empty string.
        return attributes.Length == 0 ? "" : attributes[0].StringValue;
    }

    public static string ToDisplayString(this ScriptActionType val)
    {
        FieldInfo? customAttributes = val.GetType().GetField(val.ToString());

        if (customAttributes == null)
            return string.Empty;

        var attributes = (DisplayValueAttribute[])customAttributes.GetCustomAttributes(typeof(DisplayValueAttribute), false);
        return attributes.Length == 0 ? "" : attributes[0].DisplayValue;
    }

    public static bool IsSingleType(this ScriptActionType val)
    {
        // Only these two kinds return true; every other member, Unknown included, returns false.
        return val == ScriptActionType.TestDescriptionType || val == ScriptActionType.FaultGroupDescriptionType;
    }
}

public class ScriptActionTypeClass
{
    public static ScriptActionType ParseXMLString(string val)
    {
        // The comparison is ordinal and case-sensitive, so "Lock" gives Lock but "lock" gives
        // Unknown. A null input never matches and also gives Unknown.
        foreach (var tmp in Enum.GetValues(typeof(ScriptActionType)).Cast<ScriptActionType>())
        {
            if (tmp.ToXmlString().Equals(val))
            {
                return tmp;
            }
        }
        return ScriptActionType.Unknown;
    }

    public static ScriptActionType ParseDisplayString(string val)
    {
        foreach (var tmp in Enum.GetValues(typeof(ScriptActionType)).Cast<ScriptActionType>())
        {
            if (tmp.ToDisplayString().Equals(val))
            {
                return tmp;
            }
        }
        return ScriptActionType.Unknown;
    }
}
