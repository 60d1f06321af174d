/*
 * Converts text style flags to and from XML strings and to SkiaSharp font styles. ToXmlString and
 * TryParseString both rely on the StringValue attribute of enum members. ParseXmlStringToTextStyle
 * instead looks for flag names inside a string.
 */
using EVRALIX.Enums;
using SkiaSharp;
using System;
using System.Linq;

namespace EVRALIX.Project.Types.Appearance
{
    public static class TextStyleExtensions
    {
        public static string ToXmlString(this TextStyle val)
        {
            // Reflection finds a field only for a single named member; a combined value such as
            // Bold | Italic formats as "Bold, Italic", has no field, and gives an empty string.
            System.Reflection.FieldInfo? field = val.GetType().GetField(val.ToString());
            if (field == null) return string.Empty;
            StringValueAttribute[] attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            else
            {
                return attributes[0].StringValue;
            }
        }

        public static TextStyle ParseXmlStringToTextStyle(this string val)
        {
            TextStyle parsed = TextStyle.None;
            // Case-sensitive substring checks; text naming no flag gives None.
            if (val.Contains("Bold"))
            {
                parsed |= TextStyle.Bold;
            }
            if (val.Contains("Italic"))
            {
                parsed |= TextStyle.Italic;
            }
            if (val.Contains("Underline"))
            {
                parsed |= TextStyle.Underline;
            }
            return parsed;
        }

        public static bool HasStyle(this TextStyle val, TextStyle compare)
        {
            // True only when every bit of compare is set; a compare of None is always true.
            return (val & compare) == compare;
        }

        public static SKFontStyle ToFontStyle(this TextStyle val)
        {
            if (val == TextStyle.None)
            {
                return SKFontStyle.Normal;
            }
            // Only Bold and Italic matter: Bold with Italic gives BoldItalic, Bold alone gives
            // Bold, and Italic or Underline without Bold give Normal.
            if (val.HasStyle(TextStyle.Bold))
            {
                if (val.HasStyle(TextStyle.Italic))
                {
                    return SKFontStyle.BoldItalic;
                }
                return SKFontStyle.Bold;
            }
            return SKFontStyle.Normal;

        }
    }

    public class TextStyleClass
    {
        public static bool TryParseString(string s, out TextStyle result)
        {
            // Matches defined members only, returning None and false when no attribute string
            // equals s.
            foreach (TextStyle val in Enum.GetValues(typeof(TextStyle)))
            {
                if (val.ToXmlString().Equals(s))
                {
                    result = val;
                    return true;
                }
            }
            result = TextStyle.None;
            return false;
        }
    }

}
