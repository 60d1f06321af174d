/*
 * Maps FlagType values to the text of their StringValueAttribute, and tests whether a value
 * carries the Input or Output flag bits.
 */
using System.Reflection;
using EVRALIX.Enums;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design;
public static class FlagTypeExtensions
{
    public static string ToXmlString(this FlagType val)
    {
        // A value with no named field of its own, such as a combination of flags, gets null here
        // and yields empty text.
        FieldInfo? fi = val.GetType().GetField(val.ToString());
        if(fi == null)
            return string.Empty;
        var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
        return attributes.Length > 0 ? attributes[0].StringValue : "";
    }

    public static bool IsInput(this FlagType val)
    {
        return (val & FlagType.Input) == FlagType.Input;
    }

    public static bool IsOutput(this FlagType val)
    {
        return (val & FlagType.Output) == FlagType.Output;
    }
}
