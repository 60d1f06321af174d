/*
 * Gives each Result member its StringValueAttribute text for XML, which ResultClass.ParseString
 * matches against, and its DisplayValueAttribute text for display, both read by reflection from
 * the member's field. Values without a named member, or members without the attribute, yield an
 * empty string. The two predicates group Unknown with both Pass and Fail.
 */
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Results
{
    public static class ResultExtensions
    {
        /// <summary>
        /// Converts the Result to a string.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ToXmlString(this Result val)
        {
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
        public static string ToDisplayString(this Result val)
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

        /// <summary>
        /// Unknown counts here and in IsFailOrUnknown, so for Unknown both return true, while for
        /// any value other than Pass, Fail or Unknown both return false.
        /// </summary>
        public static bool IsPassOrUnknown(this Result val)
        {
            return ((val == Result.Pass) || (val == Result.Unknown));
        }

        public static bool IsFailOrUnknown(this Result val)
        {
            return ((val == Result.Fail) || (val == Result.Unknown));
        }

    }
}
