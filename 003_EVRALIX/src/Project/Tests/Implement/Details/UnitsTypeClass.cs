/*
 * Extension methods that map UnitsType members to the XML string and display text from their
 * attributes, and back. ParseString and TryParseString scan the members in declaration order for
 * an exact, case-sensitive match. Seconds is the fallback when nothing matches; only
 * TryParseString also reports the failure.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement.Details
{

    public static class UnitsTypeClass
    {
        public static string ToXmlString(this UnitsType val)
        {
            // A value with no named field, such as a cast from an undefined number, gives an empty
            // string.
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;
            StringValueAttribute[] attribs = (StringValueAttribute [])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attribs.Length > 0 ? attribs[0].StringValue : string.Empty;
        }

        public static string ToDisplayValue(this UnitsType val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;
            DisplayValueAttribute[] attribs = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            return attribs.Length > 0 ? attribs[0].DisplayValue : string.Empty;
        }
        /// <summary>
        /// An unknown or null string yields Seconds, exactly as a stored Seconds value would.
        /// </summary>
        public static UnitsType ParseString(string val)
        {
            foreach (UnitsType i in Enum.GetValues(typeof(UnitsType)))
            {
                if (i.ToXmlString().Equals(val))
                {
                    return i;
                }
            }
            return UnitsType.Seconds;
        }

        /// <summary>
        /// Returns false with Seconds on failure, so callers can tell a real Seconds match from a
        /// fallback.
        /// </summary>
        public static bool TryParseString(string val, out UnitsType UnitsType)
        {
            foreach (UnitsType i in Enum.GetValues(typeof(UnitsType)))
            {
                if (i.ToXmlString().Equals(val))
                {
                    UnitsType = i;
                    return true;
                }
            }
            UnitsType = UnitsType.Seconds;
            return false;
        }
    }
}
