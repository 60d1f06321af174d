/*
 * Parses TestShapeType by comparing the input exactly with each member's StringValue attribute,
 * and writes members back out through that same attribute.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.DataConverters.DASH
{
    public static class TestShapeTypeClass
    {
        public static bool TryParse(string svalue, out TestShapeType value)
        {
            foreach (TestShapeType result in Enum.GetValues(typeof(TestShapeType)))
            {
                var xmlString = result.ToXmlString();
                if (svalue.Equals(xmlString))
                {
                    value = result;
                    return true;
                }
            }
            
            // No match leaves NotSpecified in the out value and returns false.
            value = TestShapeType.NotSpecified;
            return false;
        }

        public static string ToXmlString(this TestShapeType value)
        {
            // A value that is not a named member, or a member without the attribute, yields an
            // empty string.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])
                fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            return attributes.Length == 0 ? "" : attributes[0].StringValue;
        }
    }
}
