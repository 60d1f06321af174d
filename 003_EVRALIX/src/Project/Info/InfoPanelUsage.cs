/*
 * Converts InfoPanelUsage members to and from the strings held in their StringValue and
 * DisplayValue attributes, read by reflection from the enum field matching each value. The
 * ToXmlString and ToDisplayString extension methods yield an empty string when the value names no
 * field or the field lacks the attribute. The two Parse methods invert them by testing every
 * member in turn, and return Standard when nothing matches.
 */
using System;
using EVRALIX.Enums;
using Avalonia.Controls;
using System.Reflection;

namespace EVRALIX.Project.Info
{
    /// <summary>
    /// StringValue is the code stored in files and DisplayValue is the on-screen name. Both must
    /// stay unique per member, or parsing returns the earlier member.
    /// </summary>
    // enum InfoPanelUsage is declared once, in Project/Design/Enums.cs (the members the callers use).

    public static class InfoPanelUsageExtensions
    {
        public static string ToXmlString(this InfoPanelUsage val)
        {
            // A value outside the named members, such as a cast integer, finds no field and gives
            // an empty string.
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null)
            {
                return string.Empty;
            }
            else
            {
                // Only the field's own attributes are read, and only the first is used if several
                // are present.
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

        public static string ToDisplayString(this InfoPanelUsage val)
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

    public class InfoPanelUsageClass
    {
        public static InfoPanelUsage ParseXMLString(string val)
        {
            // Matching is ordinal and case-sensitive, so "standard" does not match a member whose
            // string is "Standard"; a member without the attribute maps to an empty string and so
            // is what an empty val parses to.
            foreach (InfoPanelUsage usage in Enum.GetValues(typeof(InfoPanelUsage)))
            {
                if (InfoPanelUsageExtensions.ToXmlString(usage).Equals(val))
                {
                    return usage;
                }
            }

            return InfoPanelUsage.Standard;
        }

        public static InfoPanelUsage ParseDisplayString(string val)
        {
            foreach (InfoPanelUsage usage in Enum.GetValues(typeof(InfoPanelUsage)))
            {
                if (InfoPanelUsageExtensions.ToDisplayString(usage).Equals(val))
                {
                    return usage;
                }
            }

            // Unknown text, null included, becomes Standard, so a caller cannot tell a real
            // Standard from a failed parse.
            return InfoPanelUsage.Standard;
        }
    }
}
