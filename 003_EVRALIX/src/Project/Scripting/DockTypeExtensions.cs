/*
 * Converts DockType values to the text of their StringValue attribute, which is found by
 * reflection on the matching enum field. ParseString turns such text back into a value by checking
 * every member in turn. A missing field or attribute yields an empty string. Input that matches no
 * member parses to Document.
 */
using EVRALIX.Enums;
using Avalonia.Controls;
using Avalonia.Threading;
using EVRALIX.Xml;

namespace EVRALIX.Project.Scripting
{
    public static class DockTypeExtensions
    {
        public static string ToXmlString(this DockType val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;

            StringValueAttribute[] s = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (s.Length == 0)
                return "";
            else
                return s[0].StringValue;
        }
    }

    public class DockTypeClass
    {
        public static DockType ParseString(string val)
        {
            foreach (DockType value in System.Enum.GetValues(typeof(DockType)))
            {
                if (value.ToXmlString().Equals(val))
                    return value;
            }
            return DockType.Document;
        }
    }
}
