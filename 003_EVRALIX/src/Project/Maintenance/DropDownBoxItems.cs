/*
 * Maps FaultGroupBehavior values to and from the text in the StringValueAttribute (XML form) and
 * DisplayValueAttribute (display form) on their enum fields. The two extension methods find the
 * value's enum field by reflection and return its attribute text. The two TryParse methods walk
 * every enum value in declaration order and compare each one's text with the input.
 */
using EVRALIX.Enums;
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.Project.Maintenance
{
    public static class FaultGroupBehaviorExtensions
    {
        public static string ToXmlString(this FaultGroupBehavior value)
        {
            // A value that names no member, such as a cast integer, has a numeric ToString, so
            // GetField returns null and the result is "".
            var fieldInfo = value.GetType().GetField(value.ToString());
            if (fieldInfo == null)
                return "";

            var attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0) return "";
            return attributes[0].StringValue;
        }
        public static string ToDisplayValue(this FaultGroupBehavior value)
        {
            var fieldInfo = value.GetType().GetField(value.ToString());
            if (fieldInfo == null)
                return "";

            var attributes = (DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayValueAttribute), false);

            if (attributes.Length == 0) return "";
            return attributes[0].DisplayValue;
        }
    }
    public class FaultGroupBehaviorClass
    {
        public static bool TryParseXmlString(string s, out FaultGroupBehavior result)
        {
            foreach (FaultGroupBehavior fgb in System.Enum.GetValues(typeof(FaultGroupBehavior)))
            {
                // Exact, case-sensitive match: a null s never matches, and an empty s matches the
                // first value whose field lacks StringValueAttribute.
                if (fgb.ToXmlString().Equals(s))
                {
                    result = fgb;
                    return true;
                }
            }
            // RetestOnly is also written on failure, so callers must check the returned bool
            // rather than the out value.
            result = FaultGroupBehavior.RetestOnly;
            return false;
        }

        public static bool TryParseDisplayString(string s, out FaultGroupBehavior result)
        {
            foreach (FaultGroupBehavior fgb in System.Enum.GetValues(typeof(FaultGroupBehavior)))
            {
                // Same search as TryParseXmlString, but against DisplayValueAttribute text.
                if (fgb.ToDisplayValue().Equals(s))
                {
                    result = fgb;
                    return true;
                }
            }
            result = FaultGroupBehavior.RetestOnly;
            return false;
        }
    }
}
