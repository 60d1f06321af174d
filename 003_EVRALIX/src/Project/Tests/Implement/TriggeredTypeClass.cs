/*
 * Extension helpers that turn TriggeredType members into the strings set by their StringValue and
 * DisplayValue attributes, using reflection. Two lookups do the reverse: Parse returns Unspecified
 * on failure, and TryParseString also reports whether a match was found.
 */
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Tests.Implement
{
    public static class TriggeredTypeClass
    {
        public static string ToXmlString(this TriggeredType val)
        {
            // A value with no named enum field, such as an out-of-range integer cast, yields an
            // empty string.
            if (val.GetType().GetField(val.ToString()) is not FieldInfo fi)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            else
                return attributes[0].StringValue;
        }

        public static string ToDisplayValue(this TriggeredType val)
        {
            if (val.GetType().GetField(val.ToString()) is not FieldInfo fi)
                return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            else
                return attributes[0].DisplayValue;
        }

        /// <summary>
        /// Linear, case-sensitive match against each member's XML string, where the first match
        /// wins. Unmatched text silently becomes Unspecified, which is what TriggeredAction.Import
        /// stores for an unknown Triggered value.
        /// </summary>
        public static TriggeredType Parse(string val)
        {
            foreach (TriggeredType t in Enum.GetValues(typeof(TriggeredType)))
            {
                if (ToXmlString(t).Equals(val))
                {
                    return t;
                }
            }

            return TriggeredType.Unspecified;
        }

        /// <summary>
        /// Same matching as Parse. On a miss it sets Unspecified and returns false, so callers can
        /// tell real Unspecified text apart from a failed parse.
        /// </summary>
        public static bool TryParseString(string val, out TriggeredType TriggeredType)
        {
            foreach (TriggeredType t in Enum.GetValues(typeof(TriggeredType)))
            {
                if (ToXmlString(t).Equals(val))
                {
                    TriggeredType = t;
                    return true;
                }
            }

            TriggeredType = TriggeredType.Unspecified;
            return false;
        }
    }
}
