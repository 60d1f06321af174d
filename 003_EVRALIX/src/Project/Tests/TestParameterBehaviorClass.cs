using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// This is a helper class that makes using <see cref="TestParameterBehavior"/> enumerated types easier
    /// </summary>
    public static class TestParameterBehaviorClass
    {
        /// <summary>
        /// Returns a string value representing the instance's test parameter behavior that is used by DiagML Xml files
        /// </summary>
        public static string ToXmlString(this TestParameterBehavior val)
        {
            // Returns the StringValueAttribute text, or empty when the field or attribute is
            // missing.
            var fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo is null)
                return string.Empty;

            StringValueAttribute[] StringAttributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (StringAttributes.Length == 0) return "";
            return StringAttributes[0].StringValue;
        }

        /// <summary>
        /// Returns a string value representing the instance's test parameter behavior that is used on the dignostic executer's user interface
        /// </summary>
        public static string ToDisplayValue(this TestParameterBehavior value)
        {
            var fieldInfo = value.GetType().GetField(value.ToString());
            if (fieldInfo is null)
                return string.Empty;

            DisplayValueAttribute[] attr = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attr.Length <= 0)
                return "";

            return attr[0].DisplayValue;
        }

        /// <summary>
        /// Returns a <see cref="TestParameterBehavior"/> value if the string value specified
        /// </summary>
        public static bool TryParseExplicit(string s, out TestParameterBehavior result)
        {
            // The comparison ignores case through ToLower under the current culture; a null s
            // throws.
            string val = s.ToLower();

            if (val.Equals("normalpassfail"))
            {
                result = TestParameterBehavior.NormalPassFail;
                return true;
            }

            if (val.Equals("enterparametervalues"))
            {
                result = TestParameterBehavior.EnterParameterValues;
                return true;
            }

            // The failure default is NormalPassFail, which is the same value as a real match, so
            // check the return value.
            result = TestParameterBehavior.NormalPassFail;
            return false;
        }

        /// <summary>
        /// Returns a <see cref="TestParameterBehavior"/> value if the string value specified
        /// </summary>
        public static bool TryParseStringValue(string s, out TestParameterBehavior result)
        {
            string val = s.ToLower();

            // These are the short forms, separate from the explicit member names handled above.
            if (val.Equals("normal"))
            {
                result = TestParameterBehavior.NormalPassFail;
                return true;
            }

            if (val.Equals("entervalues"))
            {
                result = TestParameterBehavior.EnterParameterValues;
                return true;
            }

            result = TestParameterBehavior.NormalPassFail;
            return false;
        }

        /// <summary>
        /// Returns a <see cref="TestParameterBehavior"/> value if the string value specified
        /// </summary>
        public static bool TryParseDisplayValue(string s, out TestParameterBehavior result)
        {
            string val = s.ToLower();

            // Matches the lowercased user-interface labels, including the slash and spaces.
            if (val.Equals("normal pass/fail"))
            {
                result = TestParameterBehavior.NormalPassFail;
                return true;
            }

            if (val.Equals("pass/fail then enter values"))
            {
                result = TestParameterBehavior.EnterParameterValues;
                return true;
            }

            result = TestParameterBehavior.NormalPassFail;
            return false;
        }
    }
}
