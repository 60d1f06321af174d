using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.Project.Types
{
    public static class ParameterUsageExtensions
    {
        /// <summary>
        /// Function returning a string containing an usual string encoded in an enum type
        /// </summary>
        /// <param name="val">the enum value</param>
        /// <returns>the usual string value</returns>
        public static string ToXmlString(this ParameterUsage val)
        {
            // The attribute is looked up on the enum field named by ToString. A value with no
            // named member, such as an out-of-range cast, finds no field and yields an empty
            // string.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) return string.Empty;
            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            // A member without a StringValueAttribute gives an empty string, which ParseString
            // cannot map back to that member.
            if (attributes.Length == 0)
            {
                return "";
            }
            return attributes[0].StringValue;
        }

        public static string ToDisplayString(this ParameterUsage val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) return string.Empty;
            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0)
            {
                return "";
            }
            return attributes[0].DisplayValue;
        }

    }

    public class ParameterUsageClass
    {
        /// <summary>
        /// Function to parse a usual string to the corresponding ParameterUsage enum value
        /// </summary>
        /// <param name="val">the string to parse</param>
        /// <returns>The corresponding enum value</returns>
        public static ParameterUsage ParseString(string val)
        {
            // Matching is exact and case-sensitive against each member's XML string; the first
            // member whose string matches wins.
            foreach (ParameterUsage xusage in Enum.GetValues(typeof(ParameterUsage)))
            {
                if (xusage.ToXmlString().Equals(val))
                {
                    return xusage;
                }
            }
            // Unrecognised text, including an empty string, maps to In.
            return (ParameterUsage.In);
        }
    }

}
