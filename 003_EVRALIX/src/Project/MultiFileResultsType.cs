/*
 * Converts the three result modes to and from two text forms, each read by reflection from an
 * attribute on the enum member: an XML token and a display label. The parse methods scan every
 * enum value, compare its text through the extension methods, and return MostRecent when nothing
 * matches.
 */
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project
{
    public enum MultiFileResultsType
    {
        [Description("Most Recent")]
        [StringValue("MostRecent")]
        MostRecent,
        [Description("Concatenated with separators")]
        [StringValue("Concatenated")]
        Concatenated,
        [Description("Grouped by Store Name")]
        [StringValue("Grouped")]
        Grouped
    }

    public static class MultiFileResultsTypeExtensions
    {
        public static string ToXmlString(this MultiFileResultsType val)
        {
            // The field is found by the member's name, so a value cast from a number with no
            // declared member (for example 7) finds no field and yields an empty string.
            FieldInfo? fi = val.GetType().GetField(val.ToString());

            if (fi == null)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0)
                return "";

            return attributes[0].StringValue;
        }

        public static string ToDescription(this MultiFileResultsType val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());

            if (fi == null)
                return string.Empty;

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length == 0)
                return "";

            return attributes[0].Description;
        }

    }

    public class MultiFileResultsTypeClass
    {
        public static MultiFileResultsType ParseString(string val)
        {
            foreach (MultiFileResultsType mode in Enum.GetValues(typeof(MultiFileResultsType)))
            {
                // The comparison is case-sensitive, so "mostrecent" matches nothing and falls
                // through to the MostRecent default, as null input does.
                if (mode.ToXmlString().Equals(val))
                    return mode;
            }
            return MultiFileResultsType.MostRecent;
        }

        public static MultiFileResultsType ParseDisplayString(string val)
        {
            foreach (MultiFileResultsType mode in Enum.GetValues(typeof(MultiFileResultsType)))
            {
                // Matches the label text, so "Grouped by Store Name" returns Grouped.
                if (mode.ToDescription().Equals(val))
                    return mode;
            }
            return MultiFileResultsType.MostRecent;
        }
    }
}
