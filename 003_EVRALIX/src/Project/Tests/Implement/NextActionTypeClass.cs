/*
 * Extension helpers that convert NextActionType values to and from their attribute-defined XML and
 * display strings. NextAction.ScanAttributes uses Parse on the step_type attribute, and
 * NextAction.WriteXml writes ToXmlString, so the two must round-trip.
 */
using System;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public static class NextActionTypeClass
    {
        public static String ToXmlString(this NextActionType val)
        {
            // GetField returns null when the value matches no declared member, as with an
            // out-of-range cast, which gives an empty string.
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;
            var attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }

        public static String ToDisplayValue(this NextActionType val)
        {
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;
            var attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }

        /// <summary>
        /// Same lookup as Parse, but the bool tells a real match apart from the Unspecified
        /// fallback.
        /// </summary>
        public static bool TryParseString(string val, out NextActionType nextActionType)
        {
            foreach (NextActionType cType in Enum.GetValues(typeof(NextActionType)))
            {
                if (cType.ToXmlString().Equals(val))
                {
                    nextActionType = cType;
                    return true;
                }
            }
            nextActionType = NextActionType.Unspecified;
            return false;
        }

        /// <summary>
        /// Exact, case-sensitive match against each member's XML string, so an unknown step_type
        /// quietly becomes Unspecified instead of failing.
        /// </summary>
        public static NextActionType Parse(string val)
        {
            foreach (NextActionType cType in Enum.GetValues(typeof(NextActionType)))
            {
                if (cType.ToXmlString().Equals(val))
                {
                    return cType;
                }
            }
            return NextActionType.Unspecified;
        }
    }
}
