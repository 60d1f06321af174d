/*
 * Converts ButtonIconType values to and from the text in each member's StringValue attribute.
 * ToXmlString reads the attribute by reflection, and TryParseString scans every enum value and
 * compares that text with the input.
 */
using System;
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Tests
{

    public static class ButtonIconTypeExtensions
    {
        public static string ToXmlString(this ButtonIconType val)
        {
            // A value with no named member, such as a cast integer, has no field and so maps to an
            // empty string.
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null)
            {
                return String.Empty;
            }

            StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0)
            {
                return "";
            }
            else
            {
                return attributes[0].StringValue;
            }
        }
    }

    public class ButtonIconTypeClass
    {
        /// <summary>
        /// The match is exact and case-sensitive. When nothing matches, result is set to Normal and
        /// false is returned, so callers must check the return value.
        /// </summary>
        public static bool TryParseString(string s, out ButtonIconType result)
        {
            foreach (ButtonIconType value in Enum.GetValues(typeof(ButtonIconType)))
            {
                if (value.ToXmlString().Equals(s))
                {
                    result = value;
                    return true;
                }
            }
            result = ButtonIconType.Normal;
            return false;
        }
    }
}
