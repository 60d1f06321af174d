/*
 * Maps InterfaceType values to the text in their StringValue attribute and to the text in their
 * DisplayValue attribute, reading each attribute by reflection on the enum field. The two parse
 * methods search every defined value for one whose StringValue text equals the input exactly. Both
 * fall back to None when nothing matches, and the try form also reports whether a match was found.
 */
using System;
using EVRALIX.Xml;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using System.Security.AccessControl;
using MsBox.Avalonia.Enums;

namespace EVRALIX.Project.Tests.Implement
{

    public static class InterfaceTypeClass
    {
        public static String ToXmlString(this InterfaceType val)
        {
            // A value with no named field, such as an undefined number, makes GetField return
            // null, so the method returns an empty string.
            var fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return String.Empty;
            var attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0) return "";
            return attributes[0].StringValue;
        }

        public static String ToDisplayValue(this InterfaceType val)
        {
            var fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return String.Empty;
            var attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0) return "";
            return attributes[0].DisplayValue;
        }

        public static InterfaceType ParseString(String val)
        {
            // Values are visited in ascending numeric order, and the first exact, case-sensitive
            // match wins.
            foreach (var value in Enum.GetValues(typeof(InterfaceType)))
            {
                if (((InterfaceType)value).ToXmlString().Equals(val))
                {
                    return (InterfaceType)value;
                }
            }
            return InterfaceType.None;
        }
        public static Boolean TryParseString(String val, out InterfaceType InterfaceType)
        {
            foreach (var value in Enum.GetValues(typeof(InterfaceType)))
            {
                if (((InterfaceType)value).ToXmlString().Equals(val))
                {
                    InterfaceType = (InterfaceType)value;
                    return true;
                }
            }
            InterfaceType = InterfaceType.None;
            return false;
        }
    }
}
