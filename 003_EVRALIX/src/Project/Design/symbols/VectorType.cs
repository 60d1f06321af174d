/*
 * Converts VectorType values to and from the strings given by their StringValue attributes.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Design.symbols
{
    public static class VectorTypeExtensions
    {
        public static string ToXmlString(this VectorType val)
        {
            // Looks up the enum field by the value's name. A value with no named member, or a
            // member without the attribute, yields an empty string.
            var fi = val.GetType().GetField(val.ToString());
            if (fi == null) return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length > 0)
            {
                return attributes[0].StringValue;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public class VectorTypeClass
    {
        public static VectorType ParseString(string val)
        {
            // Compares the input against each member's string with a case-sensitive exact match;
            // unmatched input falls back to Shape.
            foreach (VectorType type in Enum.GetValues(typeof(VectorType)))
            {
                if (type.ToXmlString().Equals(val))
                {
                    return type;
                }
            }

            return VectorType.Shape;
        }
    }
}
