/*
 * Converts ScriptObjectType values to and from their attribute strings, in the same way as the
 * script action extensions. It also maps a live domain object to its object type. Parsing falls
 * back to DiagnosticStep rather than to an error value. So text that matches nothing cannot be
 * told apart from a genuine DiagnosticStep string. Object mapping instead returns the value -1
 * when nothing matches.
 */
using System.Xml.XPath;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Scripting;

public static class ScriptObjectTypeExtensions
{
    public static string ToXmlString(this ScriptObjectType val)
    {
        // Undefined numeric values have no matching field, and a member without the attribute
        // gives an empty string.
        var customAttributes = val.GetType().GetField(val.ToString());

        if (customAttributes == null)
            return string.Empty;

        var attributes = (StringValueAttribute[])customAttributes.GetCustomAttributes(typeof(StringValueAttribute), false);
        return attributes.Length == 0 ? "" : attributes[0].StringValue;
    }

    public static string ToDisplayString(this ScriptObjectType val)
    {
        var customAttributes = val.GetType().GetField(val.ToString());

        if (customAttributes == null)
            return string.Empty;

        var attributes = (DisplayValueAttribute[])customAttributes.GetCustomAttributes(typeof(DisplayValueAttribute), false);
        return attributes.Length == 0 ? "" : attributes[0].DisplayValue;
    }
}

public class ScriptObjectTypeClass
{
    public static ScriptObjectType ParseXMLString(string val)
    {
        foreach (var tmp in Enum.GetValues(typeof(ScriptObjectType)).Cast<ScriptObjectType>())
        {
            if (tmp.ToXmlString().Equals(val))
            {
                return tmp;
            }
        }
        // Any unmatched input ends here, including null or text that differs only in case.
        return ScriptObjectType.DiagnosticStep;
    }

    public static ScriptObjectType ParseDisplayString(string val)
    {
        foreach (var tmp in Enum.GetValues(typeof(ScriptObjectType)).Cast<ScriptObjectType>())
        {
            if (tmp.ToDisplayString().Equals(val))
            {
                return tmp;
            }
        }
        return ScriptObjectType.DiagnosticStep;
    }

    /// <summary>
    /// The type tests run in the order written, and the first match wins. An object that is an
    /// instance of more than one listed type gets the earlier mapping.
    /// </summary>
    public static ScriptObjectType ParseObjectToEnumValue(object value)
    {
        if (value is Diagnostics.DiagnosticProcedure)
            return ScriptObjectType.DiagnosticProcedure;
        if (value is Diagnostics.IndependentProcedure)
            return ScriptObjectType.IndependentProcedure;
        if (value is Diagnostics.AbstractStep)
            return ScriptObjectType.DiagnosticStep;
        if (value is Maintenance.FaultGroup)
            return ScriptObjectType.EquivalentFaultGroup;
        if (value is Tests.Test)
            return ScriptObjectType.Test;
        if (value is Design.Item)
            return ScriptObjectType.Item;
        if (value is Design.ItemObject)
            return ScriptObjectType.Object;

        // A null argument fails every is-test and reaches this line too, so callers can test for
        // -1 to detect an unmapped object.
        return (ScriptObjectType)(-1);
    }
}
