/*
 * Converts TextSourceType members to and from their XML and display texts, which come from
 * StringValue and DisplayValue attributes read by reflection. It also offers simple tests for the
 * Specified, File and Default members. Both parsers fall back to Default, so unknown text never
 * raises an error.
 */
using System;
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Text
{
    /// <summary>
    /// Shares XML and display texts with DescriptionSourceType except NotShown, whose XML text
    /// differs; Specified and File exist only here.
    /// </summary>
    // enum TextSourceType is declared once, in TextSourceType.cs (Default = 0, which FaultGroup relies on).

    public static class TextSourceTypeExtensions
    {
        public static string ToXmlString(this TextSourceType val)
        {
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null)
            {
                return String.Empty;
            }

            StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0)
            {
                return "";
            }
            else
            {
                return attributes[0].StringValue;
            }
        }

        /// <summary>
        /// Returns an empty string when a member carries no DisplayValue, and ParseDisplayString
        /// could then match that member for empty input.
        /// </summary>
        public static string ToDisplayString(this TextSourceType val)
        {
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());

            if (fieldInfo == null)
            {
                return String.Empty;
            }

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0)
            {
                return "";
            }
            else
            {
                return attributes[0].DisplayValue;
            }
        }

        public static bool IsSpecified(this TextSourceType val)
        {
            return (val == TextSourceType.Specified);
        }

        public static bool IsFile(this TextSourceType val)
        {
            return (val == TextSourceType.File);
        }

        /// <summary>
        /// Default is also the parsers' fallback, so a true result may come from text that could
        /// not be read.
        /// </summary>
        public static bool IsDefault(this TextSourceType val)
        {
            return (val == TextSourceType.Default);
        }
    }
    public class TextSourceTypeClass
    {
        /// <summary>
        /// Uses an exact, case-sensitive match tried in ascending member order. The first member
        /// whose text equals the input wins, and no match or null gives Default.
        /// </summary>
        public static TextSourceType ParseXMLString(string val)
        {
            foreach (TextSourceType value in Enum.GetValues(typeof(TextSourceType)))
            {
                if (value.ToXmlString().Equals(val))
                {
                    return value;
                }
            }

            return TextSourceType.Default;
        }

        /// <summary>
        /// Matches against the user-facing text instead, so a string picked from a display list
        /// maps back to its member; anything else also becomes Default.
        /// </summary>
        public static TextSourceType ParseDisplayString(string val)
        {
            foreach (TextSourceType value in Enum.GetValues(typeof(TextSourceType)))
            {
                if (value.ToDisplayString().Equals(val))
                {
                    return value;
                }
            }

            return TextSourceType.Default;
        }
    }
}
