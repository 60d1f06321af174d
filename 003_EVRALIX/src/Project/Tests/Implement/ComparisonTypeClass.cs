/*
 * Extension methods that turn ComparisonType values into their XML string and display text, read
 * from the StringValue and DisplayValue attributes on the enum fields. TryParseString goes the
 * other way by scanning every member for a matching XML string.
 */
using System;
using System.Xml;
using EVRALIX.Xml;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using System.Security.AccessControl;
using MsBox.Avalonia.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public static class ComparisonTypeClass
    {
        public static String ToXmlString(this ComparisonType val)
        {
            // GetField returns null for a value that is not a named member, such as a cast from an
            // undefined number; that case yields an empty string.
            var fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return String.Empty;
            var attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0) return "";
            return attributes[0].StringValue;
        }

        public static String ToDisplayValue(this ComparisonType val)
        {
            var fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null) return String.Empty;
            var attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0) return "";
            return attributes[0].DisplayValue;
        }

        /// <summary>
        /// The match is exact and case-sensitive, and the first member in declaration order wins. A
        /// null or unmatched input returns false with Unspecified.
        /// </summary>
        public static Boolean TryParseString(String val, out ComparisonType comparisonType)
        {
            foreach (ComparisonType value in Enum.GetValues(typeof(ComparisonType)))
            {
                if (value.ToXmlString().Equals(val))
                {
                    comparisonType = value;
                    return true;
                }
            }
            comparisonType = ComparisonType.Unspecified;
            return false;
        }
    }
}
