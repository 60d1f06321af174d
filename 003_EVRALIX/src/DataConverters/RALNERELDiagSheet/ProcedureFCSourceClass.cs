/*
 * Gives ProcedureFCSource the same three helpers as the other source enums. TryParse compares
 * lowercased input against five member names. The two extension methods look up the enum member's
 * field by name and return the text of its first StringValueAttribute or DisplayValueAttribute.
 */
using System;
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.DataConverters.RALNERELDiagSheet
{
    public static class ProcedureFCSourceClass
    {
        public static bool TryParse(string svalue, out ProcedureFCSource value)
        {
            String testValue = svalue.ToLower();
            if (testValue.Equals("designattribute")) { value = ProcedureFCSource.DesignAttribute; return true; }
            if (testValue.Equals("proceduretestattribute")) { value = ProcedureFCSource.ProcedureTestAttribute; return true; }
            if (testValue.Equals("combinedtestattributes")) { value = ProcedureFCSource.CombinedTestAttributes; return true; }
            if (testValue.Equals("faultgroupattribute")) { value = ProcedureFCSource.FaultGroupAttribute; return true; }
            if (testValue.Equals("explicitlydefined")) { value = ProcedureFCSource.ExplicitlyDefined; return true; }
            // The failure default here is ExplicitlyDefined, which is also a valid parse result,
            // so callers must test the returned bool rather than the value.
            value = ProcedureFCSource.ExplicitlyDefined;
            return false;
        }
        public static string ToXmlString(this ProcedureFCSource value)
        {
            // ToString yields the member name that GetField needs. An undefined value such as
            // (ProcedureFCSource)42 yields "42", finds no field and returns empty.
            FieldInfo? fieldInfo = value.GetType().GetField(value.ToString());
            if (fieldInfo is null)
            {
                return string.Empty;
            }
            // Inheritance is not searched, and if several attributes are present only the first is
            // used.
            var XmlAttributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (XmlAttributes.Length == 0)
            {
                return "";
            }
            return XmlAttributes[0].StringValue;
        }
        public static string ToDisplayValue(this ProcedureFCSource value)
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
