/*
 * Converts DistributionType values to their StringValue text and back. ParseString checks each
 * value's text against the input and falls back to Normal.
 */
namespace EVRALIX.Project.Types.DistributionCurves
{
    public static class JustificationExtensions
    {
        public static string ToXmlString(this DistributionType val)
        {
            System.Reflection.FieldInfo fi = val.GetType().GetField(val.ToString());

            // Null when the value has no named field, for example a number cast to the enum; such
            // values map to an empty string.
            if (fi == null) return string.Empty;

            EVRALIX.Enums.StringValueAttribute[] attributes = (EVRALIX.Enums.StringValueAttribute[])fi.GetCustomAttributes(typeof(EVRALIX.Enums.StringValueAttribute), false);

            if (attributes.Length == 0) return "";
            else return attributes[0].StringValue;
        }
    }

    public class DistributionTypeClass
    {
        /// <summary>
        /// Converts a string into a <see cref="DistributionType"/>
        /// </summary>
        /// <param name="val">Text to convert</param>
        /// <returns><see cref="DistributionType"/> value</returns>
        public static DistributionType ParseString(string val)
        {
            foreach (DistributionType v in System.Enum.GetValues(typeof(DistributionType)))
            {
                if (JustificationExtensions.ToXmlString(v).Equals(val))
                {
                    // The first match in GetValues order wins, so two members sharing a text
                    // resolve to whichever GetValues lists first.
                    return v;
                }
            }
            // Unmatched or null input also yields Normal, so the result alone cannot tell a miss
            // from a real match for Normal.
            return DistributionType.Normal;
        }
    }
}
