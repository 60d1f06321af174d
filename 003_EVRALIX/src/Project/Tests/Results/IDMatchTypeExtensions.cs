/*
 * Converts IDMatchType values to their StringValue or Description attribute text through
 * reflection, back from such text, and to the corresponding MatchType. The parse methods in
 * IDMatchTypeClass search every defined value for an exact, case-sensitive match on the chosen
 * attribute. They return TestName when none matches, so a null or unknown string yields TestName
 * rather than an error.
 */
using EVRALIX.Enums;
using System;
using System.Reflection;

namespace EVRALIX.Project.Tests.Results
{

    public static class IDMatchTypeExtensions
    {
        public static string ToXmlString(this IDMatchType val)
        {
            // An undefined numeric value has no field of that name, so both text lookups return an
            // empty string for it.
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

        public static string ToDescription(this IDMatchType val)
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

        public static MatchType ToMatchType(this IDMatchType val)
        {
            // Only TestName and TestAttribute have counterparts; any other value, including an
            // undefined number, maps to MatchType.TestName.
            switch (val)
            {
                case IDMatchType.TestName: return MatchType.TestName;
                case IDMatchType.TestAttribute: return MatchType.TestAttribute;
                default: return MatchType.TestName;
            }
        }
    }

    public class IDMatchTypeClass
    {
        public static IDMatchType ParseString(string val)
        {
            // Values are tried in ascending numeric order, and the first match wins.
            foreach (IDMatchType mtt in Enum.GetValues(typeof(IDMatchType)))
            {
                if (mtt.ToXmlString().Equals(val))
                    return mtt;
            }
            return IDMatchType.TestName;
        }

        public static IDMatchType ParseDescriptionString(string val)
        {
            foreach (IDMatchType mtt in Enum.GetValues(typeof(IDMatchType)))
            {
                if (mtt.ToDescription().Equals(val))
                    return mtt;
            }
            return IDMatchType.TestName;
        }
    }
}
