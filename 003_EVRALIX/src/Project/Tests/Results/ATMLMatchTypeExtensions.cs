/*
 * Converts ATMLMatchType values to the text of their StringValue or Description attribute, read by
 * reflection, and converts such text back by searching all defined values. Both parse methods in
 * ATMLMatchTypeClass return the first value whose attribute text equals the input exactly. They
 * return TestID when none does, so unrecognized or null input is not reported as an error.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.Project.Tests.Results
{

    public static class ATMLMatchTypeExtensions
    {
        public static string ToXmlString(this ATMLMatchType val)
        {
            // GetField finds nothing for a number with no named member, so the result is an empty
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

        public static string ToDescription(this ATMLMatchType val)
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

    public class ATMLMatchTypeClass
    {
        public static ATMLMatchType ParseString(string val)
        {
            // Enum.GetValues lists values in ascending numeric order, so if two values share the
            // same text, the lower one is returned.
            foreach (ATMLMatchType mtt in Enum.GetValues(typeof(ATMLMatchType)))
            {
                if (mtt.ToXmlString().Equals(val))
                    return mtt;
            }
            return ATMLMatchType.TestID;
        }

        public static ATMLMatchType ParseDescriptionString(string val)
        {
            foreach (ATMLMatchType mtt in Enum.GetValues(typeof(ATMLMatchType)))
            {
                if (mtt.ToDescription().Equals(val))
                    return mtt;
            }
            return ATMLMatchType.TestID;
        }
    }
}
