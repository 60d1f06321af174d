/*
 * Reads text attached to ResultBy members by reflection and answers simple membership questions
 * about a value. ToXmlString supplies the string that ResultByClass.ParseString compares against,
 * so parsing finds the intended member only while each member's StringValueAttribute text is
 * unique. ToDisplayValue reads a separate DisplayValueAttribute text in the same way.
 */
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Contains extensions methods for ResultBy class
    /// </summary>
    public static class ResultByExtensions
    {
        /// <summary>
        /// Converts the ResultBy to a string.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ToXmlString(this ResultBy val)
        {
            // A value with no named member, such as a cast integer, turns into its digits under
            // ToString, so GetField finds no field and the empty string is returned.
            FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null)
            {
                return string.Empty;
            }

            // Only the first StringValueAttribute found on the field is used.
            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

            if (attributes.Length == 0)
            {
                return "";
            }

            return attributes[0].StringValue;
        }

        /// <summary>
        /// Returns the "value" associated with the specific enumerated constant.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ToDisplayValue(this ResultBy val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null)
            {
                return string.Empty;
            }

            DisplayValueAttribute[] dValues = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (dValues.Length == 0)
            {
                return "";
            }

            return dValues[0].DisplayValue;
        }

        public static bool IsManual(this ResultBy val)
        {
            return ((val == ResultBy.ManualEntry));
        }

        public static bool IsGuided(this ResultBy val)
        {
            return ((val == ResultBy.Guided));
        }

        public static bool IsManualOrGuided(this ResultBy val)
        {
            // Same result as IsManual(val) || IsGuided(val).
            return ((val == ResultBy.ManualEntry) || (val == ResultBy.Guided));
        }
        
    }
}
