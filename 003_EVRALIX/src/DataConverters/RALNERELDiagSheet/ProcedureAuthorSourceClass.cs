/*
 * Converts ProcedureAuthorSource values to and from text. TryParse matches a member name in any
 * letter case. ToXmlString and ToDisplayValue use reflection to read the StringValueAttribute or
 * DisplayValueAttribute on the enum member, and return an empty string when there is no named
 * member or no attribute.
 */
using System;
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.DataConverters.RALNERELDiagSheet
{
    public static class ProcedureAuthorSourceClass
    {
        public static bool TryParse(string svalue, out ProcedureAuthorSource value)
        {
            // Lowercasing makes the match ignore case, so "DESIGNCONTACT" hits the first test. A
            // null svalue throws here instead of returning false.
            String testValue = svalue.ToLower();
            if (testValue.Equals("designcontact")) { value = ProcedureAuthorSource.DesignContact; return true; }
            if (testValue.Equals("designattribute")) { value = ProcedureAuthorSource.DesignAttribute; return true; }
            if (testValue.Equals("proceduretestattribute")) { value = ProcedureAuthorSource.ProcedureTestAttribute; return true; }
            if (testValue.Equals("explicitlydefined")) { value = ProcedureAuthorSource.ExplicitlyDefined; return true; }
            // The out parameter must be set on every path, so unknown text such as "author" yields
            // DesignContact with false; only the return value tells success.
            value = ProcedureAuthorSource.DesignContact;
            return false;
        }
        public static string ToXmlString(this ProcedureAuthorSource value)
        {
            FieldInfo? fieldInfo = value.GetType().GetField(value.ToString());
            if (fieldInfo is null)
            {
                return string.Empty;
            }
            var XmlAttributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (XmlAttributes.Length == 0)
            {
                return "";
            }
            return XmlAttributes[0].StringValue;
        }
        public static string ToDisplayValue(this ProcedureAuthorSource value)
        {
            FieldInfo? fieldInfo = value.GetType().GetField(value.ToString());
            if (fieldInfo is null)
            {
                return string.Empty;
            }
            var Display = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (Display.Length == 0)
            {
                return "";
            }
            return Display[0].DisplayValue;
        }
    }
}
