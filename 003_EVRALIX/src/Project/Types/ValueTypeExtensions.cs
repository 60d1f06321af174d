/*
 * Maps ValueType members to and from their XML text through the StringValue attribute on each
 * member, found by reflection.
 */
using System;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project.Types
{
    public static class ValueTypeExtensions
    {
        /// <summary>
        /// Provide the enumerated value of type ValueType.
        /// </summary>
        public static string ToXmlString(this ValueType val)
        {
            // Get the type
            Type type = val.GetType();

            // Get fieldinfo for this type
            FieldInfo fieldInfo = type.GetField(val.ToString());

            // Return the custom attribute
            if (fieldInfo == null)
            {
                // Happens when the value is not a named member, for example a cast number whose
                // ToString gives digits.
                return String.Empty;
            }

            StringValueAttribute[] attribs = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            return ((attribs.Length == 0) ? "" : attribs[0].StringValue);
        }
    }

    public class ValueTypeClass
    {
        public static ValueType ParseString(string val)
        {
            foreach (ValueType valueType in Enum.GetValues(typeof(ValueType)))
            {
                if (valueType.ToXmlString().Equals(val))
                {
                    return valueType;
                }
            }
            // Any text that matches no member, null included, parses as Primitive; for example
            // "CustomValue" gives Custom and "Custom" gives Primitive.
            return ValueType.Primitive;
        }
    }
}
