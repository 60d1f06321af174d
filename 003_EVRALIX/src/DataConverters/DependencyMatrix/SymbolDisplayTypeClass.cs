/*
 * Converts SymbolDisplayType values to their XML and display strings, taken from the attributes on
 * the matching enum field, and parses an XML string back into a value.
 */
using System;
using System.Reflection;

using EVRALIX.Utility;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using EVRALIX.Project;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Design;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    ///  Extension method used to retrieve an XML formatted string and display formatted value for a given SymbolDisplayType.
    /// </summary> 
    public static class SymbolDisplayTypeExtensions
    {
        public static string ToXmlString(this SymbolDisplayType val)
        {
            // A value that is not a named member has no field, so an empty string is returned. A
            // member without a StringValueAttribute gives an empty string as well.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (null == fi)
            {
                return (string.Empty);
            }
            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0)
            {
                return ("");
            }
            return attributes[0].StringValue;
        }
        public static string ToDisplayString(this SymbolDisplayType val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (null == fi)
            {
                return (string.Empty);
            }
            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0)
            {
                return ("");
            }
            return attributes[0].DisplayValue;
        }

    }

    public class SymbolDisplayTypeClass
    {
        public static bool TryParseString(string s, out SymbolDisplayType result)
        {
            // Each member's XML string is compared exactly with s, and the first match wins. Null
            // or unknown input sets result to ShowOnlyDetectedSymbols and returns false.
            foreach (SymbolDisplayType type in Enum.GetValues(typeof(SymbolDisplayType)))
            {
                if (type.ToXmlString().Equals(s))
                {
                    result = type;
                    return true;
                }
            }

            result = SymbolDisplayType.ShowOnlyDetectedSymbols;
            return false;
        }
    }
}
