/*
 * Reads the StringValue attribute of an InfoType member by reflection to get its file string, and
 * parses such a string back by testing every member, falling back to Objects.
 */
using System;
using EVRALIX.Enums;
using Avalonia.Controls;
using System.Reflection;

namespace EVRALIX.Project.Info
{
    // enum InfoType is declared once, in Project/Design/Enums.cs (the members the callers use).

    public static class InfoTypeExtensions
    {
        public static string ToXmlString(this InfoType val)
        {
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null)
            {
                return string.Empty;
            }
            else
            {
                // Inherit is false, so only attributes placed directly on this enum field count.
                StringValueAttribute[] attribs = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
                if (attribs.Length == 0)
                {
                    return "";
                }
                else
                {
                    return attribs[0].StringValue;
                }
            }
        }
    }

    public class InfoTypeClass
    {
        public static InfoType ParseString(string val)
        {
            // The first member in underlying-value order whose string equals val wins; null or
            // unknown text returns Objects.
            foreach (InfoType type in Enum.GetValues(typeof(InfoType)))
            {
                if (InfoTypeExtensions.ToXmlString(type).Equals(val))
                {
                    return type;
                }
            }

            return InfoType.Objects;
        }
    }
}
