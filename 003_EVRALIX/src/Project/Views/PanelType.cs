using EVRALIX.Enums;

using System;
using System.Linq;
using System.Reflection;

namespace EVRALIX.Project.Views
{
    /// <summary>
    /// panel types
    /// this routine is required in C# in order to ensure that the enum items have strings associated
    /// </summary>
    public static class PanelTypeExtensions
    {
        /// <summary>
        /// Returns the stored text from the StringValue attribute, or empty when the member is
        /// unnamed or has no attribute.
        /// </summary>
        public static string ToXmlString(this PanelType val)
        {
            FieldInfo enumInfo = val.GetType().GetField(val.ToString());
            if (enumInfo == null)
                return string.Empty;
            StringValueAttribute[] attributes = (StringValueAttribute[])enumInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }

        /// <summary>
        /// Same lookup as ToXmlString but reads the DisplayValue attribute, so stored text and
        /// label can differ for one panel type.
        /// </summary>
        public static string ToDisplayString(this PanelType val)
        {
            FieldInfo enumInfo = val.GetType().GetField(val.ToString());
            if (enumInfo == null)
                return string.Empty;
            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])enumInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }

    }

    /// <summary>
    /// Class to convert from strings to enums and back
    /// </summary>
    public class PanelTypeClass
    {
        /// <summary>
        /// converts the string to the corresponding panel type
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static PanelType ParseString(string val)
        {
            // Matching is exact and case-sensitive against the stored text, and the first enum
            // member with equal text wins.
            foreach (PanelType b in Enum.GetValues(typeof(PanelType)))
            {
                if (b.ToXmlString().Equals(val))
                    return b;
            }
            // Unrecognised or null text falls back to Unspecified rather than throwing.
            return PanelType.Unspecified;
        }

    }
}
