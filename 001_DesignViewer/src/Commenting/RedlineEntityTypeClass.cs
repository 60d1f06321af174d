/*
 * Converts values of the comment entity enum to and from text by reading attributes on the enum's
 * fields through reflection. ToDisplayString and ToXmlString look up the field named by the value
 * and return the text of its first matching attribute, or an empty string when the field or the
 * attribute is missing. TryParseString checks every enum value's XML string case-insensitively,
 * and ParseString wraps it, falling back to Unknown.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace DesignViewer.Commenting
{
    public static class RedlineEntityTypeClass
    {
        public static string ToDisplayString(this eXpressCommentEntityType val)
        {
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            // A value that matches no named member, such as a cast integer, has no field, so the
            // result is empty.
            if (fieldInfo == null) return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(
                typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0)
                return "";
            else
                return attributes[0].DisplayValue;
        }

        public static string ToXmlString(this eXpressCommentEntityType val)
        {
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(
                typeof(StringValueAttribute), false);

            if (attributes.Length == 0)
                return "";
            else
                return attributes[0].StringValue;
        }

        public static bool TryParseString(string value, out eXpressCommentEntityType redlineEntityType)
        {
            // The first match in declaration order wins, so members that share an XML string
            // resolve to the earlier one, and a null value matches nothing.
            foreach (eXpressCommentEntityType e in Enum.GetValues(typeof(eXpressCommentEntityType)))
            {
                if (e.ToXmlString().Equals(value, StringComparison.OrdinalIgnoreCase))
                {
                    redlineEntityType = e;
                    return true;
                }
            }

            redlineEntityType = eXpressCommentEntityType.Unknown;
            return false;
        }

        public static eXpressCommentEntityType ParseString(string value)
        {
            if (TryParseString(value, out eXpressCommentEntityType result))
            {
                return result;
            }
            
            return eXpressCommentEntityType.Unknown;
        }
    }
}
