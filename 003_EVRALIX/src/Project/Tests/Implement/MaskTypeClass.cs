/*
 * Extension helpers that map MaskType values to and from the strings in their StringValue and
 * DisplayValue attributes, read by reflection from the enum field the value names.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public static class MaskTypeClass
    {
        public static String ToXmlString(this MaskType val)
        {
            // A value that matches no named member, such as a cast integer, has no field, so an
            // empty string is returned.
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }

        public static String ToDisplayValue(this MaskType val)
        {
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;
            var attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }

        public static bool TryParseString(string val, out MaskType maskType)
        {
            // Linear scan in which the first member whose XML string exactly and case-sensitively
            // equals val wins, so an empty input matches a member without the attribute.
            foreach (MaskType cType in Enum.GetValues(typeof(MaskType)))
            {
                if (cType.ToXmlString().Equals(val))
                {
                    maskType = cType;
                    return true;
                }
            }
            // When nothing matches, the out value falls back to Unspecified.
            maskType = MaskType.Unspecified;
            return false;
        }
    }
}
