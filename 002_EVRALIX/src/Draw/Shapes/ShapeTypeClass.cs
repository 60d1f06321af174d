/*
 * Maps ShapeType values to and from the text in their StringValue attribute, read by reflection on
 * the enum field.
 */
using EVRALIX.Enums;
using SkiaSharp;
using System;

namespace EVRALIX.Draw.Shapes
{
    public static class ShapeTypeExtensions
    {
        public static string ToXmlString(this ShapeType val)
        {
            var fi = val.GetType().GetField(val.ToString());

            // A value with no matching named field, or a field without the attribute, yields an
            // empty string.
            if (fi == null)
                return string.Empty;

            var attributes = (StringValueAttribute[])
                             fi.GetCustomAttributes(typeof(StringValueAttribute),
                                     false);
            if (attributes.Length == 0)
                return "";

            return (attributes[0].StringValue);


        }
    }
    public class ShapeTypeClass
    {
        public static ShapeType ParseString(string val)
        {
            foreach (ShapeType shapeType in Enum.GetValues(typeof(ShapeType)))
            {
                if (ShapeTypeExtensions.ToXmlString(shapeType) == val)
                {
                    return shapeType;
                }
            }
            // Text that matches no member's attribute falls back to Rectangle.
            return ShapeType.Rectangle;
        }
    }
}
