/*
 * Parses TestInstructionSource from two fixed phrases ignoring case, and turns members back into
 * text through their StringValue and DisplayValue attributes.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.DataConverters.DASH
{
    public static class TestInstructionSourceClass
    {
        public static bool TryParse(string svalue, out TestInstructionSource value)
        {
            // Both phrases contain a space, so "TestDescription" written without one does not
            // match. A null input throws on ToUpper.
            if (svalue.ToUpper().Equals("TEST DESCRIPTION"))
            {
                value = TestInstructionSource.TestDescription;
                return true;
            }
            if (svalue.ToUpper().Equals("TEST ATTRIBUTE"))
            {
                value = TestInstructionSource.TestAttribute;
                return true;
            }
            // Failure still sets TestDescription, so only the return value shows the miss.
            value = TestInstructionSource.TestDescription;
            return false;
        }

        public static string ToXmlString(this TestInstructionSource value)
        {
            // A value with no named field, or a member with no attribute, gives an empty string.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])
                fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            return attributes.Length == 0 ? "" : attributes[0].StringValue;
        }

        public static string ToDisplayValue(this TestInstructionSource value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])
                fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            return attributes.Length == 0 ? "" : attributes[0].DisplayValue;
        }
    }
}
