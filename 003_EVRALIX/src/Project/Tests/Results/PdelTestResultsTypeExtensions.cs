/*
 * Maps PdelTestResultsType values to their XML token and description by reading the field
 * attributes through reflection. It maps those strings back by scanning every enum value. Any
 * string that matches no value parses to DefinedFromFromMeasureValues.
 */
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Tests.Results
{
    public static class PdelTestResultsTypeExtensions
    {
        public static string ToXmlString(this PdelTestResultsType val)
        {
            // An undefined numeric value has no matching field, so the method returns an empty
            // string rather than throwing.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) return string.Empty;
            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            return attributes[0].StringValue;
        }

        public static string ToDescription(this PdelTestResultsType val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) return string.Empty;
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            return attributes[0].Description;
        }
    }

    public class PdelTestResultsTypeClass
    {
        public static PdelTestResultsType ParseString(string val)
        {
            foreach (PdelTestResultsType type in System.Enum.GetValues(typeof(PdelTestResultsType)))
            {
                // Comparison is exact and case-sensitive, so "byattribute" falls through to the
                // default. The loop returns the first match in declaration order.
                if (type.ToXmlString().Equals(val)) return type;
            }
            // The XML token for the extension type must match its attribute text exactly as
            // spelled there, or it parses to this default.
            return PdelTestResultsType.DefinedFromFromMeasureValues;
        }

        public static PdelTestResultsType ParseDescriptionString(string val)
        {
            foreach (PdelTestResultsType type in System.Enum.GetValues(typeof(PdelTestResultsType)))
            {
                // Description text must match character for character, including the trailing
                // period.
                if (type.ToDescription().Equals(val)) return type;
            }
            return PdelTestResultsType.DefinedFromFromMeasureValues;
        }
    }
}
