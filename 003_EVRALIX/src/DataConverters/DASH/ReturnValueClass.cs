/*
 * Converts between ReturnValue and text. TryParse matches four fixed words ignoring case, and
 * ToXmlString reads the StringValue attribute of the enum member.
 */
using System.Reflection;

namespace EVRALIX.DataConverters.DASH
{
    public static class ReturnValueClass
    {
        public static bool TryParse(string svalue, out ReturnValue value)
        {
            // Upper-casing makes "yes", "Yes" and "YES" all match; a null input throws here.
            if (svalue.ToUpper().Equals("YES"))
            {
                value = ReturnValue.YES;
                return true;
            }
            if (svalue.ToUpper().Equals("NO"))
            {
                value = ReturnValue.NO;
                return true;
            }
            if (svalue.ToUpper().Equals("ABORT"))
            {
                value = ReturnValue.ABORT;
                return true;
            }
            if (svalue.ToUpper().Equals("NONE"))
            {
                value = ReturnValue.NONE;
                return true;
            }
            // An unmatched word sets NotSpecified and returns false.
            value = ReturnValue.NotSpecified;
            return false;
        }

        public static string ToXmlString(this ReturnValue value)
        {
            // A value with no named member has a ToString of digits, so GetField finds no field
            // and the result is an empty string.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi == null) return string.Empty;

            Enums.StringValueAttribute[] attributes = (Enums.StringValueAttribute[])
                fi.GetCustomAttributes(typeof(Enums.StringValueAttribute), false);

            return attributes.Length == 0 ? "" : attributes[0].StringValue;
        }
    }
}
