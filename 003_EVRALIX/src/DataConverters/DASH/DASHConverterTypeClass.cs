/*
 * Converts DASHConverterType values to and from text by reading attributes on the enum members
 * through reflection. ToXmlString returns the StringValueAttribute text and ToDisplayString
 * returns the DisplayValueAttribute text. Both parsers scan every member and compare the input
 * with ToXmlString, so they accept only the XML form.
 */
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    public static class DASHConverterTypeClass
    {
        public static string ToDisplayString(this DASHConverterType val)
        {
            // A value that is not a single named member, such as a cast number, formats as digits.
            // No field is then found and the result is an empty string.
            System.Reflection.FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }

        public static string ToXmlString(this DASHConverterType val)
        {
            System.Reflection.FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }

        public static bool TryParseString(string value, out DASHConverterType DASHConverterType)
        {
            // Members are visited in ascending value order with an ordinal, case-sensitive
            // comparison, so the first member whose XML text equals the input wins. A null input
            // never matches.
            foreach (DASHConverterType c in Enum.GetValues(typeof(DASHConverterType)))
            {
                if (ToXmlString(c).Equals(value))
                {
                    DASHConverterType = c;
                    return true;
                }
            }
            // On a miss the out value is TestImplementation, which is the same fallback
            // ParseString returns. Only the bool result tells a miss apart.
            DASHConverterType = DataConverters.DASH.DASHConverterType.TestImplementation;
            return false;
        }

        public static DASHConverterType ParseString(string value)
        {
            foreach (DASHConverterType c in Enum.GetValues(typeof(DASHConverterType)))
            {
                if (ToXmlString(c).Equals(value))
                {
                    return c;
                }
            }
            return DataConverters.DASH.DASHConverterType.TestImplementation;
        }
    }
}
