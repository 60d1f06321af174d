/*
 * Converts MatchType values to the text of their StringValue or Description attribute, read
 * through reflection, and converts that text back. MatchTypeClass compares the input with each
 * defined value's attribute text exactly and case-sensitively. It returns MatchType.TestName when
 * nothing matches, so a null or unknown string cannot be told apart from a real TestName.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.Project.Tests.Results
{

    public static class MatchTypeExtensions
    {
        public static string ToXmlString(this MatchType val)
        {
            // A number with no named member yields no field here, so the method returns an empty
            // string.
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            StringValueAttribute[]? attributes =
                (StringValueAttribute[]?)fi.GetCustomAttributes(typeof(StringValueAttribute),
                                                                false);

            if (attributes?.Length == 0)
                return string.Empty;


            return attributes![0].StringValue;
        }

        public static string ToDescription(this MatchType val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            DescriptionAttribute[]? attributes =
                (DescriptionAttribute[]?)fi.GetCustomAttributes(typeof(DescriptionAttribute),
                                                                false);

            if (attributes?.Length == 0)
                return string.Empty;


            return attributes![0].Description;
        }
    }

    public class MatchTypeClass
    {
        public static MatchType ParseString(string val)
        {
            foreach (MatchType mtt in Enum.GetValues(typeof(MatchType)))
            {
                if (mtt.ToXmlString().Equals(val))
                    return mtt;
            }
            return MatchType.TestName;
        }

        public static MatchType ParseDescription(string val)
        {
            // Values are tried in ascending numeric order, and the first equal description is
            // returned.
            foreach (MatchType mt in Enum.GetValues(typeof(MatchType)))
            {
                if (mt.ToDescription().Equals(val))
                    return mt;
            }
            return MatchType.TestName;
        }
    }
}
