using System;
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.DataConverters.RALNERELDiagSheet
{
    /// <summary>
    /// Parsing and string conversion helpers for the ProcedureTitleSource enum.
    /// </summary>
    public static class ProcedureTitleSourceClass
    {
        /// <summary>
        /// Tries to parse a string value into a ProcedureTitleSource enum value.
        /// </summary>
        /// <param name="svalue">The string representation of the enum value.</param>
        /// <param name="value">When this method returns, contains the parsed enum value if successful.</param>
        /// <returns>True if parsing was successful; otherwise, false.</returns>
        public static bool TryParse(string svalue, out ProcedureTitleSource value)
        {
            // ToLower uses the current culture, so a culture with different casing rules can turn
            // an accepted word into one that matches nothing. A null svalue throws here rather
            // than returning false.
            String testValue = svalue.ToLower();
            // Each test compares against an all-lowercase literal, so any casing of the name is
            // accepted, e.g. "DesignName" or "DESIGNNAME". Leading or trailing spaces are not
            // trimmed and make the parse fail.
            if (testValue.Equals("designname")) { value = ProcedureTitleSource.DesignName; return true; }
            if (testValue.Equals("designattribute")) { value = ProcedureTitleSource.DesignAttribute; return true; }
            if (testValue.Equals("explicitlydefined")) { value = ProcedureTitleSource.ExplicitlyDefined; return true; }
            if (testValue.Equals("proceduretestname")) { value = ProcedureTitleSource.ProcedureTestName; return true; }
            if (testValue.Equals("proceduretestprompt")) { value = ProcedureTitleSource.ProcedureTestPrompt; return true; }
            if (testValue.Equals("proceduretestattribute")) { value = ProcedureTitleSource.ProcedureTestAttribute; return true; }
            // On failure the out value still holds DesignName, so a caller that ignores the return
            // value silently gets the title from the design name.
            value = ProcedureTitleSource.DesignName;
            return false;
        }

        /// <summary>
        /// Gets the XML string representation of the ProcedureTitleSource enum value.
        /// </summary>
        /// <param name="value">The ProcedureTitleSource enum value.</param>
        /// <returns>The XML string representation of the enum value, or an empty string if not found.</returns>
        public static string ToXmlString(this ProcedureTitleSource value)
        {
            // GetField looks up the enum member by its name. A numeric value with no named member
            // returns null here, and the method then returns an empty string.
            FieldInfo? fieldInfo = value.GetType().GetField(value.ToString());
            if (fieldInfo is null)
            {
                return string.Empty;
            }
            // Only the first StringValueAttribute on the member is used. A member without one
            // gives an empty string, not its name, so a written setting may not parse back through
            // TryParse.
            var XmlAttributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (XmlAttributes.Length == 0)
            {
                return "";
            }
            return XmlAttributes[0].StringValue;
        }

        /// <summary>
        /// Gets the display value of the ProcedureTitleSource enum value.
        /// </summary>
        /// <param name="value">The ProcedureTitleSource enum value.</param>
        /// <returns>The display value of the enum value, or an empty string if not found.</returns>
        public static string ToDisplayValue(this ProcedureTitleSource value)
        {
            // The same lookup as ToXmlString, but reading the label shown to the user instead of
            // the configuration string.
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
