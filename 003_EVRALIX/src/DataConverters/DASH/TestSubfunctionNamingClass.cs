/*
 * Converts TestSubfunctionNaming to and from text. Parse and TryParse compare the upper-cased
 * input with three fixed words. The three To methods read the member's StringValue, DisplayValue
 * and Description attributes and fall back to an empty string.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.DataConverters.DASH
{
    public static class TestSubfunctionNamingClass
    {
        public static TestSubfunctionNaming Parse(string svalue)
        {
            // Upper-casing lets "testName" match; a null input throws.
            if (svalue.ToUpper().Equals("TESTNAME"))
            {
                return TestSubfunctionNaming.TestName;
            }
            if (svalue.ToUpper().Equals("TESTATTRIBUTE"))
            {
                return TestSubfunctionNaming.TestAttribute;
            }
            if (svalue.ToUpper().Equals("SEQUENCE"))
            {
                return TestSubfunctionNaming.Sequence;
            }
            // An unknown word falls back to TestName, the same result as "TESTNAME", so Parse
            // never signals failure.
            return TestSubfunctionNaming.TestName;
        }

        public static bool TryParse(string svalue, out TestSubfunctionNaming value)
        {
            if (svalue.ToUpper().Equals("TESTNAME"))
            {
                value = TestSubfunctionNaming.TestName;
                return true;
            }
            if (svalue.ToUpper().Equals("TESTATTRIBUTE"))
            {
                value = TestSubfunctionNaming.TestAttribute;
                return true;
            }
            if (svalue.ToUpper().Equals("SEQUENCE"))
            {
                value = TestSubfunctionNaming.Sequence;
                return true;
            }
            // TryParse sets the same TestName fallback but returns false.
            value = TestSubfunctionNaming.TestName;
            return false;
        }

        public static string ToXmlString(this TestSubfunctionNaming value)
        {
            // ToString on a value outside the named members gives digits, so GetField returns null
            // and the result is empty.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])
                fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            return attributes.Length == 0 ? "" : attributes[0].StringValue;
        }

        public static string ToDisplayValue(this TestSubfunctionNaming value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])
                fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            // Only the first DisplayValueAttribute is read.
            return attributes.Length == 0 ? "" : attributes[0].DisplayValue;
        }

        public static string ToDescription(this TestSubfunctionNaming value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            DescriptionAttribute[] attributes = (DescriptionAttribute[])
                fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Only the first attribute is used; without one the description is empty.
            return attributes.Length == 0 ? "" : attributes[0].Description;
        }
    }
}
