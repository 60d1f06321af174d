/*
 * Converts OutcomeType values to and from the text of their StringValue and Description
 * attributes, reading the attributes by reflection on the enum field. The parse methods try each
 * defined value in ascending numeric order and return the first whose attribute text equals the
 * input exactly. They fall back to Sequence when none does, so unknown input and null both give
 * Sequence.
 */
using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Tests.Results
{

    public static class OutcomeTypeClass
    {
        public static string ToXmlString(this OutcomeType val)
        {
            // An undefined number has no matching field, and a field without the attribute yields
            // an empty array; both cases give an empty string.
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

        public static string ToDescription(this OutcomeType val)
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


        public static OutcomeType ParseString(string val)
        {
            foreach (OutcomeType ot in Enum.GetValues(typeof(OutcomeType)))
            {
                if (ToXmlString(ot).Equals(val))
                    return ot;
            }
            return OutcomeType.Sequence;
        }

        /// <summary>
        /// ParseDisplayString matches on Description text, not on the StringValue text that
        /// ParseString uses.
        /// </summary>
        public static OutcomeType ParseDisplayString(string val)
        {
            foreach (OutcomeType ot in Enum.GetValues(typeof(OutcomeType)))
            {
                if (ToDescription(ot).Equals(val))
                    return ot;
            }
            return OutcomeType.Sequence;
        }
    }
}
