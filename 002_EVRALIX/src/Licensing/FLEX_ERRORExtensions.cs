using System;
using System.Reflection;
using EVRALIX.Enums;
using FlexNet;

namespace EVRALIX.Licensing
{
    public static class FLEX_ERRORExtensions
    {
        /// <summary>
        /// Returns the DisplayValueAttribute text for the enum value. It returns an empty string
        /// for values with no attribute, or for combined or undefined values that GetField cannot
        /// find.
        /// </summary>
        public static string ToDisplayString(this FLEX_ERROR val)
        {
            // Get the type
            Type type = val.GetType();

            FieldInfo fieldInfo = type.GetField(val.ToString());

            // Check for null fieldInfo; this shouldn't happen, but can.
            if (fieldInfo == null)
                return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(
                typeof(DisplayValueAttribute), false);

            // Did we get the attribute? If not, return an empty string.
            if (attributes.Length == 0)
                return string.Empty;

            // Return the value in the DisplayAttribute
            return attributes[0].DisplayValue;
        }
    }
}
