/*
 * Converts PdelMultiOutcomeMatchType values to and from their attribute text. The extension
 * methods read the StringValue or Description attribute on the enum field by reflection. The parse
 * methods loop over every enum value and compare against that text, so they depend on the
 * extensions. Input that matches nothing falls back to EnumerationOfDataName.
 */
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Tests.Results
{
    public static class PdelMultiOutcomeMatchTypeExtensions
    {
        public static string ToXmlString(this PdelMultiOutcomeMatchType val)
        {
            // A value cast from an integer outside the enum has no named field, so GetField
            // returns null and an empty string comes back.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return string.Empty;
            }
            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            // Only the first attribute is used if several are present.
            return attributes[0].StringValue;
        }

        public static string ToDescription(this PdelMultiOutcomeMatchType val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return string.Empty;
            }
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            return attributes[0].Description;
        }
    }

    public class PdelMultiOutcomeMatchTypeClass
    {
        public static PdelMultiOutcomeMatchType ParseString(string val)
        {
            foreach (PdelMultiOutcomeMatchType type in System.Enum.GetValues(typeof(PdelMultiOutcomeMatchType)))
            {
                // string.Equals is ordinal and case-sensitive, and returns false for a null
                // argument, so parsing null or "enumeration" yields the default.
                if (type.ToXmlString().Equals(val)) return type;
            }
            return PdelMultiOutcomeMatchType.EnumerationOfDataName;
        }

        public static PdelMultiOutcomeMatchType ParseDescriptionString(string val)
        {
            foreach (PdelMultiOutcomeMatchType type in System.Enum.GetValues(typeof(PdelMultiOutcomeMatchType)))
            {
                // The description must match character for character, including the trailing
                // period, or the default is returned.
                if (type.ToDescription().Equals(val)) return type;
            }
            return PdelMultiOutcomeMatchType.EnumerationOfDataName;
        }
    }
}
