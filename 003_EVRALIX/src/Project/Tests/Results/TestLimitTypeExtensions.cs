using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Contains extensions methods for TestLimitType class
    /// </summary>
    public static class TestLimitTypeExtensions
    {
        /// <summary>
        /// Converts the TestLimitType to a string.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ToXmlString(this TestLimitType val)
        {
            // A value that is not a named constant, or one without a StringValueAttribute, gives
            // an empty string.
            FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null)
            {
                return string.Empty;
            }

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0)
            {
                return "";
            }

            return attributes[0].StringValue;
        }

        /// <summary>
        /// Returns the "value" associated with the specific enumerated constant. 
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ToDisplayValue(this TestLimitType val)
        {
            // A value that is not a named constant, or one without a DisplayValueAttribute, gives
            // an empty display string.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return string.Empty;
            }

            DisplayValueAttribute[] dValues = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (dValues.Length == 0)
            {
                return "";
            }

            return dValues[0].DisplayValue;
        }

    }
}
