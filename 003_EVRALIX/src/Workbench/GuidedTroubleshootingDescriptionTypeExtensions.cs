/*
 * Converts GuidedTroubleshootingDescriptionType values to and from text using attributes on the
 * enum's fields. ToXmlString reads the StringValueAttribute and ToDescription reads the
 * DescriptionAttribute, both from the field matching the value's ToString. Either returns empty
 * text when that field or attribute is absent. ParseString and ParseDisplayString scan every enum
 * value, compare the input with that text, and fall back to Inherited when nothing matches.
 */
using System;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Workbench
{
    /// <summary>
    /// Description type extensions.
    /// </summary>
    public static class GuidedTroubleshootingDescriptionTypeExtensions
    {
        /// <summary>
        /// Description type enum to string.
        /// </summary>
        /// <param name="val">The enum.</param>
        /// <returns>A string representation.</returns>
        public static string ToXmlString(this GuidedTroubleshootingDescriptionType val)
        {
            // GetField yields null when the value has no declared member, for example an integer
            // cast to the enum, because ToString then gives digits rather than a member name.
            FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null)
            {
                return string.Empty;
            }
            else
            {
                // Inherited attributes are not searched, and only the first StringValueAttribute
                // found is used.
                StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

                if (attributes.Length == 0)
                {
                    return "";
                }
                else
                {
                    return attributes[0].StringValue;
                }
            }
        }

        /// <summary>
        /// Description type enum to name.
        /// </summary>
        /// <param name="val">The enum.</param>
        /// <returns>A string representation.</returns>
        public static string ToDescription(this GuidedTroubleshootingDescriptionType val)
        {
            FieldInfo fi = val.GetType().GetField(val.ToString());

            if (fi == null)
            {
                return string.Empty;
            }
            else
            {
                DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes.Length == 0)
                {
                    return "";
                }
                else
                {
                    return attributes[0].Description;
                }
            }
        }
    }

    /// <summary>
    /// GuidedTroubleshootingDescriptionType helper class.
    /// </summary>
    public class GuidedTroubleshootingDescriptionTypeClass
    {
        /// <summary>
        /// String return GuidedTroubleshootingDescriptionType.
        /// </summary>
        /// <param name="val">string val.</param>
        /// <returns>GuidedTroubleshootingDescriptionType.</returns>
        public static GuidedTroubleshootingDescriptionType ParseString(string val)
        {
            // Enum.GetValues orders members by underlying value, so if two members share the same
            // text, the lower-valued one wins.
            foreach (GuidedTroubleshootingDescriptionType value in Enum.GetValues(typeof(GuidedTroubleshootingDescriptionType)))
            {
                // The comparison is ordinal and case-sensitive, and a null input never matches, so
                // it ends at the Inherited fallback.
                if (value.ToXmlString().Equals(val))
                {
                    return value;
                }
            }

            // The fallback means callers cannot tell an unmatched input from a genuine match on
            // Inherited.
            return GuidedTroubleshootingDescriptionType.Inherited;
        }

        /// <summary>
        /// String return GuidedTroubleshootingDescriptionType.
        /// </summary>
        /// <param name="val">string val.</param>
        /// <returns>GuidedTroubleshootingDescriptionType.</returns>
        public static GuidedTroubleshootingDescriptionType ParseDisplayString(string val)
        {
            foreach (GuidedTroubleshootingDescriptionType value in Enum.GetValues(typeof(GuidedTroubleshootingDescriptionType)))
            {
                // Same matching rules as ParseString, but against the Description text used for
                // display.
                if (value.ToDescription().Equals(val))
                {
                    return value;
                }
            }

            return GuidedTroubleshootingDescriptionType.Inherited;
        }
    }
}
