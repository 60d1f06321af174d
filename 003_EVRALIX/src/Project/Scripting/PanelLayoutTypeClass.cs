/*
 * Converts PanelLayoutType values to and from their XML and display text, and reads how many
 * panels each layout declares. Each extension method uses reflection to find the enum member's
 * field and read one attribute from it: StringValueAttribute, DisplayValueAttribute or
 * CountAttribute. The parser class scans every enum value and compares its text from the matching
 * extension method with the input. This means a layout's attribute tags alone decide how it
 * round-trips through text.
 */
using System.Reflection;
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Scripting
{

    public static class PanelLayoutTypeExtensions
    {
        public static string ToXmlString(this PanelLayoutType val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0)
                return "";
            else
                return attributes[0].StringValue;

        }
        public static string ToDisplayString(this PanelLayoutType val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0)
                return "";
            else
                return attributes[0].DisplayValue;
        }

        public static int ToCount(this PanelLayoutType val)
        {
            // This uses the same field lookup as the string methods. An undefined value and a
            // member without CountAttribute both return 0, which looks the same as a declared
            // count of zero.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return 0;

            CountAttribute[] attributes = (CountAttribute[])fi.GetCustomAttributes(typeof(CountAttribute), false);

            if (attributes.Length == 0)
                return 0;
            else
                return attributes[0].Count;

        }
    }


    public class PanelLayoutTypeClass
    {
        public static PanelLayoutType ParseXMLString(string val)
        {
            // The first member whose XML tag exactly equals the input is returned, using
            // case-sensitive ordinal comparison.
            foreach (PanelLayoutType layoutType in Enum.GetValues(typeof(PanelLayoutType)))
            {
                if (layoutType.ToXmlString().Equals(val))
                {
                    return layoutType;
                }
            }
            // Unknown or null text falls back to SinglePanel instead of failing.
            return PanelLayoutType.SinglePanel;
        }
        public static PanelLayoutType ParseDisplayString(string val)
        {
            foreach (PanelLayoutType layoutType in Enum.GetValues(typeof(PanelLayoutType)))
            {
                if (layoutType.ToDisplayString().Equals(val))
                {
                    return layoutType;
                }
            }

            // Display text that matches no member also falls back to SinglePanel, so a mistyped
            // label quietly selects the single-panel layout.
            return PanelLayoutType.SinglePanel;
        }
    }
}
