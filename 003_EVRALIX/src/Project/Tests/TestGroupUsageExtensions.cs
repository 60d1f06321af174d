/*
 * Turns TestGroupUsage values into text by reflection: each value's enum field is looked up by
 * name and its first DisplayValueAttribute is read. That gives the same text for display and
 * DiagML, while the XML form is the plain member name.
 */
using EVRALIX.Project;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    public static class TestGroupUsageExtensions
    {
        public static string ToDisplayString(this TestGroupUsage val)
        {
            // A value with no named member, such as a cast out-of-range integer, has no field, so
            // the result is an empty string.
            var fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo is null)
                return string.Empty;

            DisplayValueAttribute[] DisplayAttributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (DisplayAttributes.Length == 0) return "";
            return DisplayAttributes[0].DisplayValue;
        }

        public static string ToDiagMLString(this TestGroupUsage val)
        {
            var fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo is null)
                return string.Empty;

            DisplayValueAttribute[] DisplayAttributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (DisplayAttributes.Length == 0) return "";
            return DisplayAttributes[0].DisplayValue;
        }

        public static string ToXmlString(this TestGroupUsage val)
        {
            return val.ToString();
        }
    }
}
