/*
 * Maps GuidedTroubleshootingLayoutStyle members to and from the strings in their StringValue and
 * DisplayValue attributes, which are read by reflection on the enum's fields. ParseString inverts
 * ToXmlString by trying every member in turn. If two members share a StringValue, the first one in
 * GetValues order wins.
 */
using System;

namespace EVRALIX.Workbench.Defaults
{
    public static class GuidedTroubleshootingLayoutStyleExtensions
    {
        public static String ToXmlString(this Workbench.Defaults.GuidedTroubleshootingLayoutStyle val)
        {
            // A numeric value that is not a named member turns into digits under ToString, so no
            // field is found and an empty string is returned.
            System.Reflection.FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null)
            {
                return String.Empty;
            }

            Enums.StringValueAttribute[] attributes = fi.GetCustomAttributes(typeof(Enums.StringValueAttribute), false) as Enums.StringValueAttribute[];

            // A member without the attribute yields an empty string rather than its name.
            if (attributes.Length == 0)
            {
                return "";
            }

            return attributes[0].StringValue;
        }

        public static String ToDisplayString(this Workbench.Defaults.GuidedTroubleshootingLayoutStyle val)
        {
            System.Reflection.FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null)
            {
                return String.Empty;
            }

            Enums.DisplayValueAttribute[] attributes = fi.GetCustomAttributes(typeof(Enums.DisplayValueAttribute), false) as Enums.DisplayValueAttribute[];

            if (attributes.Length == 0)
            {
                return "";
            }

            return attributes[0].DisplayValue;
        }
    }

    public class GuidedTroubleshootingLayoutStyleClass
    {
        public static GuidedTroubleshootingLayoutStyle ParseString(string val)
        {
            // The comparison is exact and case-sensitive. Null or an unknown string matches
            // nothing and falls through to ClassicWorkbench, so a caller cannot tell a miss from a
            // real ClassicWorkbench.
            foreach (Defaults.GuidedTroubleshootingLayoutStyle item in Enum.GetValues(typeof(GuidedTroubleshootingLayoutStyle)))
            {
                if (Defaults.GuidedTroubleshootingLayoutStyleExtensions.ToXmlString(item).Equals(val))
                {
                    return item;
                }
            }

            return Defaults.GuidedTroubleshootingLayoutStyle.ClassicWorkbench;
        }
    }
}
