/*
 * Maps each InfoDisplayType member to two strings read by reflection from attributes on its enum
 * field, one stored in files and one shown on screen, and maps such strings back. The extension
 * methods look up the field named by the value and return the first matching attribute's text, or
 * an empty string. The Parse methods scan all members through those extension methods, so they
 * accept exactly what saving writes; text matching no member yields PropertyGrid.
 */
using System;
using EVRALIX.Enums;
using Avalonia.Controls;
using System.Reflection;

namespace EVRALIX.Project.Info
{
    // enum InfoDisplayType is declared once, in Project/Design/Enums.cs (the members the callers use).

    public static class InfoDisplayTypeExtensions
    {
        public static string ToXmlString(this InfoDisplayType val)
        {
            // GetField finds nothing for a value that is not a named member, such as an integer
            // cast to the enum, because its ToString is just the number.
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null)
            {
                return string.Empty;
            }
            else
            {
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
        public static string ToDisplayString(this InfoDisplayType val)
        {
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null)
            {
                return string.Empty;
            }
            else
            {
                DisplayValueAttribute[] attribs = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);
                if (attribs.Length == 0)
                {
                    return "";
                }
                else
                {
                    return attribs[0].DisplayValue;
                }
            }
        }
    }

    public class InfoDisplayTypeClass
    {
        public static InfoDisplayType ParseXMLString(string val)
        {
            // Enum.GetValues lists members in order of their underlying values, so that order
            // decides which member wins a shared string; a null val never equals anything and
            // falls through to the default.
            foreach (InfoDisplayType displayType in Enum.GetValues(typeof(InfoDisplayType)))
            {
                if (InfoDisplayTypeExtensions.ToXmlString(displayType).Equals(val))
                {
                    return displayType;
                }
            }

            return InfoDisplayType.PropertyGrid;
        }

        public static InfoDisplayType ParseDisplayString(string val)
        {
            foreach (InfoDisplayType displayType in Enum.GetValues(typeof(InfoDisplayType)))
            {
                if (InfoDisplayTypeExtensions.ToDisplayString(displayType).Equals(val))
                {
                    return displayType;
                }
            }

            return InfoDisplayType.PropertyGrid;
        }
    }
}
